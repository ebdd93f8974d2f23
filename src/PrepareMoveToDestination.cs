using UnityEngine;

/// <summary>
/// Trigger a special action of the unit.
/// </summary>
[System.Serializable, CategorizeClass("Micro/Generic/SpawnShoot")]
public class PrepareMoveToDestination : BehaviorNode {

    /// <summary>
    /// Name of the said action.
    /// </summary>
    public string SpecialActionName;

    /// <summary>
    /// Should this node block the behaviorTree while it's processing ?
    /// </summary>
    public bool IsBlockingAction;

    /// <summary>
    /// Keeping a reference to the said helicopter.
    /// </summary>
    private HeliPigment m_helicopter;
    private bool m_initialized;
    #region OnInspector variables.


    /// <summary>
    ///  Default constructor.
    /// </summary>
    public PrepareMoveToDestination() { }
    #endregion

    /// <summary>
    /// Called evety node's ticks.
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        if (!m_initialized)
        {

            return Initialize();
        }
        else
        {
            if (m_helicopter == null || m_helicopter.SpecialActionDone)
            {
                // Shoot is done.
                return NodeState.Success;
            }
            if (!IsBlockingAction)
            {
                return NodeState.Success;
            }
            return NodeState.Running;
        }
    }
    private NodeState Initialize()
    {
        m_initialized = true;

        Squad squad = CurrentOwner as Squad;
        MercenaryTerminatorDefense unit = squad.FirstUnit as MercenaryTerminatorDefense;
        if (unit != null)
        {
            if (SpecialActionName == "ShootCircle")
            {
                unit.SpecialShootCircle();
            }
            else if (SpecialActionName == "ShootGatling")
            {
                unit.SpecialShootClassic();
            }
        }
        if (!IsBlockingAction)
        {
            return NodeState.Success;
        }

        return  NodeState.Running;
    }
    public override void Reset()
    {
        m_initialized = false;
    }

    /// <summary>
    /// Create a copy of the current node from scratch.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        return new PrepareMoveToDestination()
        {
            SpecialActionName = this.SpecialActionName,
            IsBlockingAction = this.IsBlockingAction,
        };
    }
}
