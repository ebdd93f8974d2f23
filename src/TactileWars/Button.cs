/*
 * Base class for touch buttons. Start enables the button, registers it in the screen or world
 * button list of UI.Instance according to Type, then calls StartInternal for subclasses. OnDestroy
 * removes it from the matching list. Execute does nothing here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TactileWars
{
    public class Button : MonoBehaviour
    {
        public Vector3 ButtonOffset = Vector3.zero;
        public float Radius = 5;
        public bool ExecuteAllSame = false;
        public int Priority = 0;
        public ButtonType Type = ButtonType.World;

        /// <summary>
        /// Starts false and becomes true only in Start, so Enabled reads false until the component
        /// has started.
        /// </summary>
        bool m_enabled = false;

        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                m_enabled = value;
            }
        }

        void Start()
        {
            m_enabled = true;

            if (Type == ButtonType.Screen)
                UI.Instance.ScreenButtons.Add(this);
            else
                UI.Instance.WorldButtons.Add(this);

            this.StartInternal();
        }

        void OnDestroy()
        {
            // Removal uses the list chosen by the current Type, so Type must not change after
            // Start.
            if (Type == ButtonType.Screen)
                UI.Instance.ScreenButtons.Remove(this);
            else
                UI.Instance.WorldButtons.Remove(this);
        }

        public virtual void Execute() { }

        protected virtual void StartInternal() { }

        public enum ButtonType
        {
            World,
            Screen
        }
    }
}
