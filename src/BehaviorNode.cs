/*
 * Defines the abstract node type that every behaviour tree action, condition and composite derives
 * from, together with the XML type registrations that let node lists be saved and loaded. A tree
 * calls Update, which runs the subclass's UpdateInternal and records the result in CurrentState.
 * Copy clones a node through the subclass's CopyInternal and keeps the editor position and Guid.
 * Nodes pass objects to other nodes through the tree that is currently ticking, and they find the
 * object that owns the tree through the static CurrentOwner, which BehaviorTree.Update sets before
 * each tick.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

// XmlSerializer only reads and writes a derived type in place of the abstract BehaviorNode when
// that type is listed here, so a new node class needs its own entry before a script containing it
// can be serialized or loaded.
[Serializable]
[XmlInclude(typeof(SquadInitWarning))]
[XmlInclude(typeof(ActiveOverlayCamera))]
[XmlInclude(typeof(WaitAction))]
[XmlInclude(typeof(SquadSaveUnitPosition))]
[XmlInclude(typeof(SquadUnitMoveToSavedPosition))]
[XmlInclude(typeof(SquadTruckDrift))]
[XmlInclude(typeof(ThrowBulletFromCannons))]
[XmlInclude(typeof(SquadDisableShootAction))]
[XmlInclude(typeof(ActiveCinematicModeAction))]
[XmlInclude(typeof(UseReserveAction))]
[XmlInclude(typeof(CheckDestinationDistance))]
[XmlInclude(typeof(CheckWalkableForward))]
[XmlInclude(typeof(TutoWaitRightClic))]
[XmlInclude(typeof(TutoWaitRightLine))]
[XmlInclude(typeof(TriggerEnableAction))]
[XmlInclude(typeof(ZoomAction))]
[XmlInclude(typeof(SquadComputeDistanceToTarget))]
[XmlInclude(typeof(SquadTurtleReposition))]
[XmlInclude(typeof(SquadTurtleIsTargetInDistanceRange))]
[XmlInclude(typeof(WaitVariableAction))]
[XmlInclude(typeof(SetTargetPoint))]
[XmlInclude(typeof(TempRoot))]
[XmlInclude(typeof(SquadResetTarget))]
[XmlInclude(typeof(DisposeHandAnimation))]
[XmlInclude(typeof(BossIsTargetInDistanceRange))]
[XmlInclude(typeof(SquadIsTargetCloseToWarning))]
[XmlInclude(typeof(BossPhase2))]
[XmlInclude(typeof(VictoryAction))]
[XmlInclude(typeof(RandomMultipleTimes))]
[XmlInclude(typeof(LoopFromRoot))]
[XmlInclude(typeof(SetLabelText))]
[XmlInclude(typeof(IsMultipleTimesDone))]
[XmlInclude(typeof(BossIsTargetOutDistanceRange))]
[XmlInclude(typeof(PauseGame))]
[XmlInclude(typeof(PlayTween))]
[XmlInclude(typeof(StopEvent))]
[XmlInclude(typeof(SetUI))]
[XmlInclude(typeof(ShowGauge))]
[XmlInclude(typeof(VictoryBossAction))]
[XmlInclude(typeof(StopBehaviorTree))]
[XmlInclude(typeof(StartSubSequence))]
[XmlInclude(typeof(WaitGameplayInitialized))]
[XmlInclude(typeof(TutoLoginAction))]
[XmlInclude(typeof(SetUnitTimer))]
[XmlInclude(typeof(RemoveDecors))]
[XmlInclude(typeof(SpawnTank))]
[XmlInclude(typeof(SpawnBoss))]
[XmlInclude(typeof(GetUnitTimer))]
[XmlInclude(typeof(ShootRafale))]
[XmlInclude(typeof(IsTargetMyDestination))]
[XmlInclude(typeof(SquadTruckManeuver))]
[XmlInclude(typeof(SpawnAction))]
[XmlInclude(typeof(TutoSkip))]
[XmlInclude(typeof(TutoVictoryAction))]
[XmlInclude(typeof(SquadSpecialAction))]
[XmlInclude(typeof(SpawnPrefabs))]
[XmlInclude(typeof(SquadTurtleCheckLifeLine))]
[XmlInclude(typeof(SquadTurtleShootTarget))]
[XmlInclude(typeof(TutoPanic))]
[XmlInclude(typeof(CheckSquadPercentAlive))]
[XmlInclude(typeof(RandomCondition))]
[XmlInclude(typeof(SetInputState))]
[XmlInclude(typeof(SquadShootTarget))]
[XmlInclude(typeof(WaitForComboAction))]
[XmlInclude(typeof(SquadShootTarget))]
[XmlInclude(typeof(EnableReserve))]
[XmlInclude(typeof(SquadInstantRegroup))]
[XmlInclude(typeof(RepetitiveIndexesRandom))]
[XmlInclude(typeof(SquadMoveToPlayer))]
[XmlInclude(typeof(WaitCanonShootAction))]
[XmlInclude(typeof(WaitSquadPercentAlive))]
[XmlInclude(typeof(CheckTargetOrientation))]
[XmlInclude(typeof(PrepareTruckCanon))]
[XmlInclude(typeof(SquadFollowRotate))]
[XmlInclude(typeof(SquadMoveCurrentFormationToTarget))]
[XmlInclude(typeof(SquadMoveTotarget))]
[XmlInclude(typeof(SquadMoveToAreaAction))]
[XmlInclude(typeof(SquadTruckFollowRotate))]
[XmlInclude(typeof(SquadMoveAction))]
[XmlInclude(typeof(SquadLookForTarget))]
[XmlInclude(typeof(SquadIsTargetInArea))]
[XmlInclude(typeof(SquadIsTargetInDistanceRange))]
[XmlInclude(typeof(SquadIsTargetInRange))]
[XmlInclude(typeof(SquadHasTarget))]
[XmlInclude(typeof(SquadTurtleFollowPlayerAction))]
[XmlInclude(typeof(SquadTurtleFollowShootAction))]
[XmlInclude(typeof(SquadTruckWarn))]
[XmlInclude(typeof(SquadFollowPlayerAction))]
[XmlInclude(typeof(SetVariableAction))]
[XmlInclude(typeof(SetMaxReserveValue))]
[XmlInclude(typeof(SetTexture))]
[XmlInclude(typeof(SetPlayerVulnerability))]
[XmlInclude(typeof(BossPrepareShoot))]
[XmlInclude(typeof(SetTeamAction))]
[XmlInclude(typeof(RotateToDestination))]
[XmlInclude(typeof(SetGameState))]
[XmlInclude(typeof(SetPlayerInfosAction))]
[XmlInclude(typeof(SetCameraTarget))]
[XmlInclude(typeof(ModifyAnimationSpeed))]
[XmlInclude(typeof(PrepareMoveToDestination))]
[XmlInclude(typeof(SetCameraOffset))]
[XmlInclude(typeof(SetHandToWorld))]
[XmlInclude(typeof(RemoveGameobject))]
[XmlInclude(typeof(ResetTreeAction))]
[XmlInclude(typeof(PlayHandAnimation))]
[XmlInclude(typeof(PlayAnimation))]
[XmlInclude(typeof(PlayParalleleBehaviorNode))]
[XmlInclude(typeof(PointPrisonnerEnable))]
[XmlInclude(typeof(PrioritySelector))]
[XmlInclude(typeof(MoveUIHandToUIElement))]
[XmlInclude(typeof(MoveUIHand))]
[XmlInclude(typeof(StopHandAnimation))]
[XmlInclude(typeof(SpawnShoot))]
[XmlInclude(typeof(WaitAllUnitInState))]
[XmlInclude(typeof(GoAction))]
[XmlInclude(typeof(GeyserWaitAction))]
[XmlInclude(typeof(GatherAllSoldiers))]
[XmlInclude(typeof(KillScriptAction))]
[XmlInclude(typeof(InstantiateAction))]
[XmlInclude(typeof(SquadSetAIAction))]
[XmlInclude(typeof(ex2dAnimationAction))]
[XmlInclude(typeof(DestroyOwner))]
[XmlInclude(typeof(PlayEvent))]
[XmlInclude(typeof(SetPlayerPosition))]
[XmlInclude(typeof(EnableGameObjectChildren))]
[XmlInclude(typeof(CrazySquadAction))]
[XmlInclude(typeof(ExecuteScriptAction))]
[XmlInclude(typeof(CameraShake))]
[XmlInclude(typeof(CameraColliderEnableAction))]
[XmlInclude(typeof(CheckVariableCondition))]
[XmlInclude(typeof(BurstAction))]
[XmlInclude(typeof(DisplayWarningAction))]
[XmlInclude(typeof(CreateUnitAction))]
[XmlInclude(typeof(SquadShowWarning))]
[XmlInclude(typeof(ThrowBullet))]
[XmlInclude(typeof(UnitAwayFromPoint))]
[XmlInclude(typeof(SetState))]
[XmlInclude(typeof(SquadPlayAnimation))]
[XmlInclude(typeof(PlayEventRepetitive))]
[XmlInclude(typeof(BossPlayWheelsLoop))]
[XmlInclude(typeof(PlaySound))]
[XmlInclude(typeof(SquadPlaySound))]
[XmlInclude(typeof(WaitSoldierAround))]
[XmlInclude(typeof(SquadJump))]
[XmlInclude(typeof(DestroySquad))]
[XmlInclude(typeof(EndCapture))]
[XmlInclude(typeof(TankMoveAndShoot))]
[XmlInclude(typeof(CheckEvent))]
[XmlInclude(typeof(SquadTankMoveToTarget))]
[XmlInclude(typeof(SetPlayerPositionLine))]
[XmlInclude(typeof(TutoEvent))]
[XmlInclude(typeof(WaitForClic))]
[XmlInclude(typeof(CheckState))]
public abstract class BehaviorNode : EntityChild
{
    // Computes this node's state for one tick; it runs only through Update, which stores the
    // returned value in CurrentState.
    protected abstract NodeState UpdateInternal();
    // Must return a new instance with this node's configured data and deep copies of any child
    // nodes; Copy then finishes it by calling Initialize and copying the position and Guid.
    protected abstract BehaviorNode CopyInternal();

    protected BehaviorNode()
    {
    }

    [Browsable(false)]
    public Vector2 EditorPosition;

    [Browsable(false)]
    [XmlIgnore]
    public NodeState CurrentState;

    [Browsable(false)]
    public static object CurrentOwner;

    [XmlIgnore]
    public virtual Vector2 EditorSize
    {
        // Default box size for the node in the editor; subclasses override it.
        get { return new Vector2(270, 60); }
    }

    [XmlIgnore]
    public virtual Color Color
    {
        get { return Color.white; }
    }

    public NodeState Update()
    {
        CurrentState = UpdateInternal();
        return CurrentState;
    }

    public virtual void Reset()
    {
    }

    // By default a loop from the root behaves like a full Reset; subclasses can override it to
    // keep some state across loops.
    internal virtual void LoopFromRoot()
    {
        Reset();
    }

    public virtual void Initialize()
    {
    }

    public BehaviorNode Copy()
    {
        // Initialize runs on the fresh copy before EditorPosition and Guid are assigned, so it
        // cannot rely on either of them.
        BehaviorNode copy = CopyInternal();
        copy.Initialize();
        copy.EditorPosition = EditorPosition;
        // The clone keeps the same Guid as its source, so out-object links keyed by a node Guid
        // resolve the same way for both.
        copy.Guid = Guid;
        return copy;
    }

    // Climbs the chain of trees that own trees, starting from CurrentOwner: if tree B is owned by
    // tree A and A is owned by a unit object, the result is that unit; if A's Owner is null, the
    // result is A itself.
    protected object GetRootOwner()
    {
        object current = CurrentOwner;
        while (current is BehaviorTree && ((BehaviorTree)current).Owner != null)
        {
            current = ((BehaviorTree)current).Owner;
        }
        return current;
    }

    protected void ClearOutObject()
    {
        // Only nodes that implement IOutableBehavior and name a non-empty destination Guid take
        // part in out-objects; for any other node this call does nothing.
        IOutableBehavior action = this as IOutableBehavior;

        if (action == null)
        {
            return;
        }

        string guid = action.NodeDestinationGuid;

        if (!string.IsNullOrEmpty(guid))
        {
            // Goes through the static CurrentTree, so it must run during a tree's Update; the tree
            // passes the call up to its top parent tree if it has one.
            BehaviorTree.CurrentTree.ClearOutObject(guid);
        }
    }

    protected void AddOutObject(object obj)
    {
        IOutableBehavior action = this as IOutableBehavior;

        if (action == null)
        {
            return;
        }

        string guid = action.NodeDestinationGuid;

        if (!string.IsNullOrEmpty(guid))
        {
            // The object is added to the list stored under the destination node's Guid, so the
            // destination can read it back with GetOutObject using that Guid.
            BehaviorTree.CurrentTree.AddOutObject(guid, obj);
        }		
    }
}
