/*
 * Base class for every unit. It holds the unit's shared gameplay state and implements the common
 * hit, kill and destroy sequence, with virtual hooks for subclasses. A hit is first clamped to
 * MinimumLife, then reduced by team protection, and a unit whose life drops to zero or below is
 * killed. Kill only flags the unit; Destroy later removes it from its squad (when Kill asked for
 * that) and destroys its objects. The class also runs the per-frame animation lists and keeps
 * named saved positions.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public abstract class Unit : IComparable<Unit>
{
    public int Index;
    public List<UnitAnimation> Animations = new List<UnitAnimation>();
    public List<UnitAnimation> LateUpdateAnimations = new List<UnitAnimation>();
    public Animable Animable;
    public string AreaToDefend;
    public Vector3 Destination;
    public GameObject Flag { get; set; }
    public GameObject GameObject;
    /// <summary>
    /// Life de l'unité.
    /// </summary>
    public int Life = 10;
    public int InitialLife = 10;
    /// <summary>
    /// Floor that Hit never takes Life below.
    /// </summary>
    public int MinimumLife = -1;
    public bool KillOnTouch = true;
    public bool IsDead;
    public bool IsLeader;
    public bool IsParalyzed;
    public bool Targetable = true;
    public bool Focusable = true;
    public bool CanMove = true;
    public string State = "None";
    public int OrderId;
    public Vector3 OriginalOffset;
    public Vector3 Position;
    public float Rotation;
    public bool UpdateRotation;
    public float UnitSizeX = 2.40f;
    public float UnitSizeY = 3;
    public float UnitDefaultSizeX = 2.40f;
    public float UnitDefaultSizeY = 3;

    public Vector3 DrawingOffset;
    public Vector3 InitialDrawingOffset;

    public Vector3 FlagOffset = Vector3.zero;

    public PushUnit PushForce;
    public float ShootTimer;
    public Squad Squad;
    public Unit Target;
    public int ShootParameter;
    public GameObject Prisonner { get; set; }
    public float PrisonnerTimer { get; set; }
    public bool Invulnerable;
    public bool InvulnerableTuto;
    public bool HardDeath { get; set; }
    public Vector3 DrawingDirection;
    public bool GiveReserve = true;
    public Vector3 OffsetFromWantedPosition;
    public float TimeNextTargetCheck;
    public bool Inactive;
    public string TextureOverride;
    public float CylinderSize = 0.0f;

    protected float KillTimer;
    protected TeamInformation m_teamInformation;
    private const float spriteSizeX = 64;
    private const float spriteSizeY = 80;
    private static GameObject s_shootParent;
    private bool m_removeFromSquad;
    protected AudioObject m_soundLoop;
    private Dictionary<string, Vector3> m_savedPosition = new Dictionary<string, Vector3>();
    /// <summary>
    /// Shared counter, so each new unit gets the next Index in creation order.
    /// </summary>
    private static int s_nextIndex;

    protected Unit()
    {
        Index = s_nextIndex++;
    }

    /// <summary>
    /// Spacing de l'unité.
    /// </summary>
    public abstract float Spacing { get; }

    /// <summary>
    /// Rayon de l'unité.
    /// </summary>
    public abstract float Radius { get; }

    /// <summary>
    /// sa destination.
    /// </summary>
    public abstract bool HasDestination { get; }

    public virtual bool IgnoreCenterOfMass
    {
        get
        {
            return false;
        }
    }

    public virtual bool IsMoving()
    {
        Logger.LogError("IsMoving : not implemented !!", LogLevel.Normal, "NONE");
        return false;
    }

    public virtual void ChangeUnitMonoBehaviorUpdatePosition(bool updatePosition)
    {
        Logger.LogError("ChangeUnitMonoBehaviorUpdatePosition : not implemented !!", LogLevel.Normal, "NONE");
    }

    /// <summary>
    /// cherche des cibles ou non.
    /// </summary>
    public virtual bool LookForTarget
    {
        get
        {
            return true;
        }
        set
        {
            
        }
    }

    public int Team
    {
        get { return Squad.Team; }
    }

    public TeamInformation TeamInformation
    {
        get
        {
            // Falls back to the squad's information, since the base SetTeamInformation never sets
            // this field.
            if (m_teamInformation == null)
            {
                return Squad.TeamInformation;
            }
            
            return m_teamInformation;
        }
    }

    public virtual Vector3 TargetPosition
    {
        get
        {
            return Position;
        }
        set
        {
            
        }
    }

    public virtual bool IsSpecialUnit
    {
        get { return false; }
    }

    /// <summary>
    /// Update l'état et les animations
    /// </summary>
    /// <param name="stopMove">Permet d'arrêter l'unité.</param>
    /// <returns></returns>
    public abstract bool UpdateInternal(bool stopMove);

    public virtual Vector3 GetHitPosition()
    {
        // A size of zero returns the unit's own position; otherwise a random point on a circle of
        // radius CylinderSize around it.
        if (Math.Abs(CylinderSize) < 1e-05f)
        {
            return Position;
        }

        float angle = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
        return Position + new Vector3(CylinderSize * Mathf.Cos(angle), 0, CylinderSize * Mathf.Sin(angle));
    }

    public virtual void StartEventFeedback(UnitEvent unitEvent)
    {
    }

    public virtual void StopEventFeedback(UnitEvent unitevent)
    {
    }

    public int CompareTo(Unit other)
    {
        // Sorts units by OrderId in ascending order.
        return OrderId.CompareTo(other.OrderId);
    }

    public virtual void Initialize()
    {
    }

    public virtual void InitializePosition(Vector3 position)
    {
        Position = position;
        // Units live on the ground plane, so y is forced to 0.
        Position.y = 0;
    }

    public virtual void LateUpdate()
    {
    }

    public virtual void SetTeamInformation(TeamInformation teamInfos)
    {
    }

    public virtual void ShowWarning()
    {
    }

    public virtual void ForceTextureUpdate()
    {
    }

    public virtual string GetCurrentState()
    {
        return string.Empty;
    }

    internal virtual void Hide()
    {
    }

    internal virtual void Show()
    {
    }

    /// <summary>
    /// Donne la destination d'une unité.
    /// </summary>
    /// <param name="destination">destination.</param>
    /// <returns></returns>
    public virtual bool SetDestination(ref Vector3 destination)
    {
        return false;
    }

    public void Hit(int damage)
    {
        // Hits are ignored while a boss fight is playing its phase animation.
        var bossrender = GameObject.FindGameObjectWithTag("BossRender");
        if (bossrender != null)
        {
            BossGenericMonoBehavior bossgeneric = bossrender.GetComponent<BossGenericMonoBehavior>();
            if (BossGeneric.IsBossFighting && bossgeneric.GetAnimationState() == BossGeneric.AnimationState.PhaseAnimation)
            {
                return;    
            }
        }

        // Clamps the hit to the floor. With Life 3, MinimumLife −1 and damage 10, the damage
        // becomes 4; a unit already at the floor takes nothing.
        if (Life - damage < MinimumLife)
        {
            if (Life == MinimumLife)
            {
                return;
            }
            else
            {
                damage = Life - MinimumLife;
            }
        }

        // This runs before the checks below, so a leader's capture timer resets even when the hit
        // is then ignored.
        if (IsLeader)
        {
            CaptureLeader();
        }

        if (IsDead || Invulnerable || !Focusable || damage == 0 || Life < 0)
            return;

        // Team protection reduces the damage but can never bring it below 1. Damage 4 with
        // protection 2 gives 2; with protection 5 it gives 1.
        damage = Mathf.Max(1, damage - TeamInformation.ShootProtection);
        Life -= damage;
        InternalHit();

        if (Life <= 0 &&
            IsDead == false)
        {
            // A dying leader is only flagged dead and is not passed through Kill.
            if (IsLeader)
            {
                IsDead = true;
            }
            else
            {
                Kill(true);
            }
        }
    }

    public void SavePosition(string saveName)
    {
        m_savedPosition[saveName] = Position;
    }

    public void RemoveSavedPosition(string saveName)
    {
        m_savedPosition.Remove(saveName);
    }

    public Vector3 GetSavedPosition(string saveName)
    {
        if (m_savedPosition.ContainsKey(saveName))
        {
            return m_savedPosition[saveName];
        }

        return Position;
    }

    private void CaptureLeader()
    {
        PrisonnerTimer = 1;
        if (Prisonner != null)
        {
            Prisonner.GetComponent<PrisonnerSoldier>().ResetTimer();
        }
    }

    public void Kill(bool removeFromSquad, float killTimer = 0)
    {
        if (Invulnerable)
        {
            return;
        }
        if (InvulnerableTuto)
        {
            // In tutorial invulnerability the unit is kept alive at 1 life instead of dying.
            Life = 1; return;
        }

        KillTimer = killTimer;
        IsDead = true;
        m_removeFromSquad = removeFromSquad;
        // Records where the squad was when this unit died.
        Squad.DeathPosition = Squad.CenterOfMass;

        InternalKill();
    }

    public void Destroy()
    {
        // Removal from the squad happens only if the last Kill call asked for it.
        if (m_removeFromSquad)
            Squad.Remove(this);
        
        if (GameObject != null)
        {
            UnityEngine.Object.Destroy(GameObject);
        }

        if (Flag != null)
        {
            UnityEngine.Object.Destroy(Flag);
        }

        if (Prisonner != null)
        {
            // Only the reference is dropped; the prisoner object itself is not destroyed here.
            Prisonner = null;
        }
    }

    public virtual void Shoot()
    {
    }

    public abstract void Stop();

    public virtual void FindTarget(List<Squad> squadsInRange)
    {
    }

    protected virtual void InternalHit()
    {
    }

    protected virtual void InternalKill()
    {
    }

    protected void ShowWarningUI()
    {
    }

    protected void UpdateLateAnimations()
    {
        // The list is walked in reverse so that an animation returning false can be removed
        // without skipping the next one.
        for (int i = LateUpdateAnimations.Count - 1; i >= 0; --i)
        {
            if (!LateUpdateAnimations[i].Update(this, Time.deltaTime))
            {
                LateUpdateAnimations.RemoveAt(i);
            }
        }
    }

    protected void UpdateAnimations()
    {
        for (int i = Animations.Count - 1; i >= 0; --i)
        {
            if (!Animations[i].Update(this, Time.deltaTime))
            {
                Animations.RemoveAt(i);
            }
        }
    }

    public virtual void Select()
    {
    }

    public virtual void UnSelect()
    {
    }

    public T GetAnimation<T>() where T : class
    {
        if (Animations == null)
        {
            return null;
        }

        // Searches only Animations, not LateUpdateAnimations, and returns the first match of type
        // T.
        for (int i = 0; i < Animations.Count; ++i)
        {
            UnitAnimation animation = Animations[i];
            var test = animation as T;

            if (test != null)
            {
                return animation as T;
            }
        }

        return null;
    }

    public UnitAnimation GetAnimation(string animationName)
    {
        foreach (UnitAnimation animation in Animations)
        {
            if (animation.Name == animationName)
            {
                return animation;   
            }
        }

        return null;
    }

    /// <summary>
    /// Collects matches from both lists, with Animations before LateUpdateAnimations.
    /// </summary>
    public List<UnitAnimation> GetAllAnimations(string animationName)
    {
        List<UnitAnimation> anims = new List<UnitAnimation>();
        foreach (UnitAnimation animation in Animations)
        {
            if (animation.Name == animationName)
            {
                anims.Add(animation);
            }
        }

        foreach (UnitAnimation animation in LateUpdateAnimations)
        {
            if (animation.Name == animationName)
            {
                anims.Add(animation);
            }
        }

        return anims;
    }

    protected void OnKillArmoredUnit()
    {
        // The achievement counter is updated only outside boss fights, while the gauge bonus is
        // always added.
        if (BossGeneric.IsBossFighting == false)
            SuccesManager.Instance.AddVarData("AA012", 1, false, true);

        ClassicGameplay.Instance.AddGauge(GlobalsVariables.UBGaugeBonus, false);
    }

    protected void ResetColorVehicle()
    {
        MeshRenderer[] meshes = GameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mesh in meshes)
        {
            // Uses each renderer's own material instance and sets the added colour to opaque
            // black.
            mesh.material.SetColor("_AddColor", new Color(0, 0, 0, 1));
        }
    }
}
