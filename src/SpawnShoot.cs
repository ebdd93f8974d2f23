using UnityEngine;

/// <summary>
/// Special shoot action node; keeps running while it is blocking.
/// </summary>
[System.Serializable, CategorizeClass("Micro/Generic")]
public class SpawnShoot : BehaviorNode
{
    /// <summary>
    /// Name of the said action.
    /// </summary>
    public string SpecialActionName;


    /// <summary>
    /// Should this node block the behaviorTree while it's processing ?
    /// </summary>
    public bool IsBlockingAction;

    #region OnInspector variables.
    private bool m_initialized;


    /// <summary>
    ///  Default constructor.
    /// </summary>
    public SpawnShoot() { }
    #endregion

    /// <summary>
    /// Called evety node's ticks.
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        // Initialize only sets the flag, so it does nothing else for this node.
        if (!m_initialized)
        {
            Initialize();
        }

        // A blocking node returns Running on every tick; it leaves that state only when the tree
        // resets or interrupts it.
        if (!IsBlockingAction)
        {
            // Does not block the behavior tree.
            return NodeState.Success;
        }
        return NodeState.Running;
    }
    private void Initialize()
    {
        m_initialized = true;
    }
    public override void Reset()
    {
        // Resetting clears the flag so the next run initialises again.
        m_initialized = false;
    }

    /// <summary>
    /// Create a copy of the current node from scratch.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        return new SpawnShoot()
        {
            SpecialActionName = this.SpecialActionName,
            IsBlockingAction = this.IsBlockingAction,
        };
    }
}
