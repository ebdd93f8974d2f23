using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A block of a turtle squad: a square of armoured units that moves as one. The front line opens its doors to shoot;
/// a unit whose life is gone waits for its whole line to be destroyed before it dies.
/// </summary>
public class Turtle : Unit
{
    public class TurtleLine
    {
        public int IndexLine;
    }

    public bool IsOpenDoor;
    public bool ForceFollower;
    public bool WaitLineKilled = true;

    private const float FollowSharpness = 10f;

    private TurtleMonoBehavior m_turtleMono;
    private TurtleLine m_line;

    public TurtleMonoBehavior TurtleMono
    {
        get { return m_turtleMono; }
    }

    /// <summary>
    /// The row of the square the unit stands in; the last row of the squad is the front line.
    /// </summary>
    public TurtleLine Line
    {
        get
        {
            if (m_line == null)
            {
                int side = Mathf.Max(1, (int)Mathf.Sqrt(Squad.Units.Count));
                m_line = new TurtleLine();
                m_line.IndexLine = Squad.Units.IndexOf(this) / side;
            }
            return m_line;
        }
    }

    public override float Spacing
    {
        get { return 2.5f; }
    }

    public override float Radius
    {
        get { return 2.5f; }
    }

    public override bool HasDestination
    {
        get { return false; }
    }

    public override void Initialize()
    {
        m_turtleMono = GameObject.GetComponent<TurtleMonoBehavior>();
    }

    public override void ChangeUnitMonoBehaviorUpdatePosition(bool updatePosition)
    {
        m_turtleMono.UpdatePosition = updatePosition;
    }

    /// <summary>
    /// The place of the unit in its squad's block (TurtleSquad); the unit catches up with it as the block moves.
    /// </summary>
    public override bool SetDestination(ref Vector3 destination)
    {
        Destination = destination;
        return true;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();

        if (!m_turtleMono.UpdatePosition)
            Position = GameObject.transform.position;
        else if (!IsDead && !stopMove)
            Position = Vector3.Lerp(Position, Destination, Mathf.Min(1f, Time.deltaTime * FollowSharpness));
        if (m_turtleMono.Visual != null)
            m_turtleMono.Visual.localPosition = DrawingOffset;

        return false;
    }

    public override void Stop()
    {
        Destination = Position;
    }

    public override void FindTarget(List<Squad> squadsInRange)
    {
        if (Target != null && !Target.IsDead && (Target.Position - Position).sqrMagnitude < TeamInformation.ShootRange * TeamInformation.ShootRange)
            return;

        Target = null;
        float best = TeamInformation.ShootRange * TeamInformation.ShootRange;
        foreach (Squad squad in squadsInRange)
        {
            foreach (Unit unit in squad.Units)
            {
                if (unit.IsDead || !unit.Targetable)
                    continue;
                float distance = (unit.Position - Position).sqrMagnitude;
                if (distance < best)
                {
                    best = distance;
                    Target = unit;
                }
            }
        }
    }

    /// <summary>
    /// Fires at the target, through the open door only.
    /// </summary>
    public override void Shoot()
    {
        ShootTimer = Random.Range(0, TeamInformation.ShootRate * 2);
        if (!IsOpenDoor || IsDead || Target == null || Target.IsDead)
            return;

        Vector3 diff = Target.GetHitPosition() - Position;
        diff.y = 0;
        if (diff.sqrMagnitude > TeamInformation.ShootRange * TeamInformation.ShootRange)
            return;

        int macroTileIndex = Squad.MacroItemInformations != null ? Squad.MacroItemInformations.MacroTileIndex : -1;
        ShootManager.Instance.AddShoot(Position + Vector3.up * 1.5f, Team, Target, TeamInformation.ShootDamage, TeamInformation.ShootAreaDamage,
            diff.magnitude, diff.normalized, Random.Range(40f, 80f), macroTileIndex);
    }

    public void OpenDoor()
    {
        IsOpenDoor = true;
        Animations.Add(new TurtleDoorAnimation(true, Random.Range(m_turtleMono.TurtleDoorAnimationOpenDurationMin, m_turtleMono.TurtleDoorAnimationOpenDurationMax),
            m_turtleMono.TurtleDoorAnimationCurve));
    }

    public void CloseDoor()
    {
        IsOpenDoor = false;
        Animations.Add(new TurtleDoorAnimation(false, m_turtleMono.TurtleDoorAnimationCloseDuration, null));
    }

    /// <summary>
    /// The units left jump when a line of their squad is destroyed.
    /// </summary>
    public void SurpriseAnimation()
    {
        if (!IsDead)
            Animations.Add(new UnitAnimationWave("surprise", 0.3f, 1f, 10f));
    }

    /// <summary>
    /// The last line is gone: the whole squad dies.
    /// </summary>
    public void OnLineDeath()
    {
        foreach (Unit unit in new List<Unit>(Squad.Units))
        {
            Turtle turtle = unit as Turtle;
            if (turtle != null)
                turtle.WaitLineKilled = false;
            unit.Invulnerable = false;
            unit.Kill(true);
        }
    }

    protected override void InternalHit()
    {
        if (GetAnimation<UnitAnimationHit>() == null)
            Animations.Add(new UnitAnimationHit("Hit"));
    }

    protected override void InternalKill()
    {
        if (WaitLineKilled || GetAnimation<TankDeath>() != null)
            return;

        Stop();
        OnKillArmoredUnit();
        ResetColorVehicle();
        Animations.Add(new TankDeath());
        ClassicGameplay.Instance.StartCoroutine(DestroyAfterDeath());
    }

    private System.Collections.IEnumerator DestroyAfterDeath()
    {
        while (GetAnimation<TankDeath>() != null)
            yield return null;
        Destroy();
    }
}
