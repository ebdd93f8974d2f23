/*
 * Lets the player spin the rendered boss by dragging. While the pointer is pressed, Update records
 * up to the last ten mouse x positions and feeds the drag distance to AutoRotate as an offset. On
 * release, OnPress turns those samples into an impulse and resumes auto-rotation. Update also sums
 * the rotation speed and reports each full turn to SuccesManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossRealView : MonoBehaviour
{
    public BossRender BossRenderer;
    private float m_totalAngleCount = 0;
    private List<float> m_inertia;
    private AutoRotate m_bossAutoRotate;
    private bool m_isPressed;
    private Vector3 m_mouseStartPosition;

    public void Awake()
    {
        m_inertia = new List<float>();
    }

    private void OnPress(bool isPressed)
    {
        if (isPressed && !m_isPressed)
        {
            m_mouseStartPosition = Input.mousePosition;
        }

        // Fetched here before first use, so Update's pressed branch finds it set.
        if (m_bossAutoRotate == null)
            m_bossAutoRotate = BossRenderer.GetComponentInChildren<AutoRotate>();

        if (isPressed)
        {
            m_bossAutoRotate.Stop();
        }
        else
        {
            // Sum of successive differences, which reduces to the last sample minus the press x:
            // start 100 with samples 120 and 150 gives 20 + 30 = 50. With no samples the impulse
            // is 0.
            float impuls = 0;
            for (int i = 0; i < m_inertia.Count; ++i)
            {
                float _impuls = m_inertia[i];
                if (i > 0)
                    _impuls -= m_inertia[i - 1];
                else
                    _impuls -= m_mouseStartPosition.x;

                impuls += _impuls;
            }
            m_inertia.Clear();
            m_bossAutoRotate.SetImpuls(impuls);
            m_bossAutoRotate.Play();
        }
        m_isPressed = isPressed;
    }

    public void Update()
    {
        if (m_isPressed)
        {
            m_inertia.Add(Input.mousePosition.x);
            // Keeps at most ten samples; dropping the oldest does not change the impulse, which
            // depends only on the last sample.
            if (m_inertia.Count > 10)
            {
                m_inertia.RemoveAt(0);
            }

            Vector3 drag = m_mouseStartPosition - Input.mousePosition;
            m_bossAutoRotate.SetOffset(drag.x);
        }

        if (m_bossAutoRotate == null)
            m_bossAutoRotate = BossRenderer.GetComponentInChildren<AutoRotate>();

        m_totalAngleCount += m_bossAutoRotate.GetRotoSpeed();
        // Removes one full turn with the sign of the total, so -365 becomes -5 and turns in either
        // direction count.
        if (Mathf.Abs(m_totalAngleCount) >= 360)
        {
            if (SuccesManager.Instance != null)
                SuccesManager.Instance.AddVarData("AP036", 1);

            m_totalAngleCount -= Mathf.Sign(m_totalAngleCount) * 360;
        }
    }
}
