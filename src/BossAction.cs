/*
 * Five behaviour-tree nodes that act for a boss squad. Each node's update casts CurrentOwner to
 * Squad and, in all but BossPrepareShoot's case, that squad's FirstUnit to BossGeneric, so the
 * owner must be a squad led by a boss. The two range checks pick a target squad, either from two
 * named globals of the current tree or by scanning every unit of team 0's squads, and write it to
 * the owner's TargetSquad before returning Success. BossPhase2 switches the boss to its second
 * phase and holds Running while the squad stays paused. BossPlayWheelsLoop and BossPrepareShoot
 * each make one call on the boss and return in the same update.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;


[Serializable]
[CategorizeClass("Micro/BossAction")]
public class BossIsTargetInDistanceRange : BehaviorNode, IOutableBehavior
{
    /// <summary>
    /// Names a tree global holding the distance to test; when both this and SquadName are
    /// non-empty, the unit scan below is skipped.
    /// </summary>
    public string DistanceName;
    public string SquadName;
    public BossGeneric.BossPartType PartType;

    /// <summary>
    /// Backing field for NodeDestinationGuid, the string this IOutableBehavior node exposes.
    /// </summary>
    private string m_nodeDestinationGuid;

    public BossIsTargetInDistanceRange()
    {

    }

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(250, 80);
        }
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        BossGeneric boss = squad.FirstUnit as BossGeneric;
        // When GetBossCanon returns null, the node fails before any target search.
        BossCannonMonoBehavior cannon = boss.GetBossCanon(PartType);

        if (cannon == null)
        {
            return NodeState.Fail;
        }

        // Squads of team index 0, the same index SpawnAllyAction spawns into; fetched even when
        // the global-variable branch runs.
        var enemysSwuads = SoldiersManager.Instance.GetSquads(0);
        if (!string.IsNullOrEmpty(DistanceName) && !string.IsNullOrEmpty(SquadName))
        {
            // The cast unboxes the global, so it must hold a boxed float. It is compared with
            // Range squared, so it is treated as a squared distance: with Range 10 the limit is
            // 100, so 81 passes and 100 fails.
            float distToCheck = (float)BehaviorTree.CurrentTree.GetGlobalVar(DistanceName);
            Squad squadToCheck = BehaviorTree.CurrentTree.GetGlobalVar(SquadName) as Squad;

            // A null or non-Squad global makes the node fail here without falling back to the
            // scan.
            if (distToCheck < cannon.Range * cannon.Range && squadToCheck != null)
            {
                squad.TargetSquad = squadToCheck;
                return NodeState.Success;
            }
        }
        else
        {
            // First match wins: the first enemy unit within range of the boss unit makes that
            // unit's whole squad the target, even if a closer unit comes later.
            foreach (Squad enemySquad in enemysSwuads)
            {
                foreach (Unit u in enemySquad.Units)
                {
                    // Squared magnitude avoids a square root and is compared with the squared
                    // range.
                    Vector3 t = u.Position - squad.FirstUnit.Position;

                    if (t.sqrMagnitude < cannon.Range * cannon.Range)
                    {
                        squad.TargetSquad = enemySquad;
                        return NodeState.Success;
                    }
                }
            }
        }

        return NodeState.Fail;
    }

    #region implemented abstract members of BehaviorNode

    public override void Reset()
    {
    }

    #endregion

    protected override BehaviorNode CopyInternal()
    {
        var n = new BossIsTargetInDistanceRange(){PartType = PartType};
        n.DistanceName = DistanceName;
        n.SquadName = SquadName;
        return n;
    }

    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set
        {
            m_nodeDestinationGuid = value;
        }
    }
}

[Serializable]
[CategorizeClass("Micro/BossAction")]
public class BossIsTargetOutDistanceRange : BehaviorNode, IOutableBehavior
{
    public string DistanceName;
    public string SquadName;
    public BossGeneric.BossPartType PartType;

    private string m_nodeDestinationGuid;

    public BossIsTargetOutDistanceRange()
    {

    }

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(250, 80);
        }
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        BossGeneric boss = squad.FirstUnit as BossGeneric;
        BossCannonMonoBehavior cannon = boss.GetBossCanon(PartType);

        if (cannon == null)
        {
            return NodeState.Fail;
        }

        var enemysSwuads = SoldiersManager.Instance.GetSquads(0);
        if (!string.IsNullOrEmpty(DistanceName) && !string.IsNullOrEmpty(SquadName))
        {
            float distToCheck = (float)BehaviorTree.CurrentTree.GetGlobalVar(DistanceName);
            Squad squadToCheck = BehaviorTree.CurrentTree.GetGlobalVar(SquadName) as Squad;

            // Inclusive test: with MinRange 3 the limit is 9, so a stored squared distance of 9
            // passes and 8.9 fails.
            if (distToCheck >= cannon.MinRange * cannon.MinRange && squadToCheck != null)
            {
                squad.TargetSquad = squadToCheck;
                return NodeState.Success;
            }
        }
        else
        {
            foreach (Squad enemySquad in enemysSwuads)
            {
                foreach (Unit u in enemySquad.Units)
                {
                    Vector3 t = u.Position - squad.FirstUnit.Position;

                    // The first enemy unit at or beyond MinRange decides the target, whatever the
                    // positions of the units not yet visited.
                    if (t.sqrMagnitude >= cannon.MinRange * cannon.MinRange)
                    {
                        squad.TargetSquad = enemySquad;
                        return NodeState.Success;
                    }
                }
            }
        }

        return NodeState.Fail;
    }

    #region implemented abstract members of BehaviorNode

    public override void Reset()
    {
    }

    #endregion

    protected override BehaviorNode CopyInternal()
    {
        var n = new BossIsTargetOutDistanceRange(){PartType = PartType};
        n.DistanceName = DistanceName;
        n.SquadName = SquadName;
        return n;
    }

    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set
        {
            m_nodeDestinationGuid = value;
        }
    }
}

[Serializable]
[CategorizeClass("Micro/BossAction")]
public class BossPhase2 : BehaviorNode, IOutableBehavior
{
    private string m_nodeDestinationGuid;
    /// <summary>
    /// Set on the first update; Reset does not clear it, while instances made by CopyInternal start
    /// with it false.
    /// </summary>
    bool m_initialized;

    public BossPhase2()
    {

    }

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(250, 80);
        }
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        BossGeneric boss = squad.FirstUnit as BossGeneric;

        if (!m_initialized)
        {
            m_initialized = true;
            boss.SetPhase2();
            // Pausing right after SetPhase2 is what keeps the node Running below; the fall
            // coroutine in SpawnBoss is one place that sets Paused back to false.
            squad.Paused = true;
        }

        if (squad.Paused)
        {
            return NodeState.Running;
        }

        // Success comes on the first update that finds Paused already false.
        return NodeState.Success;
    }

    #region implemented abstract members of BehaviorNode

    public override void Reset()
    {
    }

    #endregion

    protected override BehaviorNode CopyInternal()
    {
        var n = new BossPhase2();

        return n;
    }

    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set
        {
            m_nodeDestinationGuid = value;
        }
    }
}

[Serializable]
[CategorizeClass("Micro/BossAction")]
public class BossPlayWheelsLoop : BehaviorNode
{
    public string SoundName;

    public BossPlayWheelsLoop()
    {

    }

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(250, 80);
        }
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        // The as cast gives null for a unit that is not a boss, which the next check turns into
        // Fail.
        BossGeneric boss = squad.FirstUnit as BossGeneric;

        if (boss == null)
        {
            return NodeState.Fail;
        }

        BossLegsMonoBehavior legs = boss.BossMonoBehavior.Legs;

        if (legs == null)
        {
            return NodeState.Fail;
        }

        legs.PlayLoop();

        return NodeState.Success;
    }

    #region implemented abstract members of BehaviorNode

    public override void Reset()
    {
    }

    #endregion

    protected override BehaviorNode CopyInternal()
    {
        return new BossPlayWheelsLoop(){ SoundName = SoundName };
    }
}

[Serializable]
[CategorizeClass("Micro/BossAction")]
public class BossPrepareShoot : BehaviorNode
{
    public BossGeneric.BossPartType CannonType;

    public BossPrepareShoot()
    {
    }

    public BossPrepareShoot(BossGeneric.BossPartType cannonType)
    {
        CannonType = cannonType;
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        BossGeneric boss = squad.FirstUnit as BossGeneric;

        boss.SetCurrentShootHandler(CannonType);

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new BossPrepareShoot(CannonType);
    }
}
