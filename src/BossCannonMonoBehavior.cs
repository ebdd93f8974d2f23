/*
 * Abstract base for boss cannons: subclasses supply the per-frame update, idle update,
 * initialization, target assignment and name, while the phase-end, destruction, sound and upgrade
 * hooks do nothing by default.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>Boss cannon MonoBehavior base class</summary>
public abstract class BossCannonMonoBehavior : MonoBehaviour
{

    #region Public Members


    public float OffsetAngle;
    [Header("Range")]
    public float MinRange;
    public float Range;
    [HideInInspector]
    public int RotationOffsetAngle;

    [NonSerialized]
    public float AngleSign = 1;

    public BossMonoBehavior.BossPartCannonType CannonType;

    #endregion

    #region Virtual and abstract methods

    public abstract bool UpdateInternal();

    public abstract void UpdateIdle();

    public virtual void EndPhase1()
    {
    }


    public virtual void BossDestroyed()
    {
    }

    public abstract void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior);

    public virtual void PlayUpgradeSound()
    {
    }

    /// <summary>
    /// The default coroutine ends without yielding, so it completes immediately.
    /// </summary>
    public virtual IEnumerator UpgradeCannon(bool isInGame)
    {
        yield break;
    }

    public virtual IEnumerator UpgradeCannonReversed()
    {
        yield break;

    }

    public abstract Unit ShootTarget { set; }

    #endregion

    public abstract string Name { get; }
}
