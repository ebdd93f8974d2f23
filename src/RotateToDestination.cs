using UnityEngine;

/// <summary>
/// Rotate a child toward the direction where the player is to go.
/// </summary>
[System.Serializable, CategorizeClass("Micro/Generic")]
public class RotateToDestination : BehaviorNode
{
    /// <summary>
    /// Name or path to the children concerned by the rotation.
    /// </summary>
    public string ChildrenName;

    /// <summary>
    /// Offset applied to the angle of Destination
    /// </summary>
    public float Offset;

    public float AnglePrecision = 10f;

    /// <summary>
    /// Should this node block the behaviorTree while it's processing ?
    /// </summary>
    public bool IsBlockingAction;

    /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize { get { return new Vector2(260, 100); } }

    /// <summary>
    /// Keeping a reference to the Unit to rotate.
    /// </summary>
    private GenericUnit m_gUnit;
    private Transform m_transformToRotate;
    private float m_angleDestination;

    #region OnInspector variables.
    private bool m_initialized;

    /// <summary>
    ///  Default constructor.
    /// </summary>
    public RotateToDestination() { }


    #endregion

    /// <summary>
    /// Called evety node's ticks.
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        if (!m_initialized)
        {
            Initialize();
        }

        // A non-blocking node succeeds at once. Otherwise the difference is taken modulo 180, so
        // facing exactly opposite the destination also counts as reached.
        if (!IsBlockingAction || Mathf.Abs(m_transformToRotate.localRotation.eulerAngles.y % 360 - m_angleDestination) % 180 < AnglePrecision)
        {
            return NodeState.Success;
        }

        return NodeState.Running;
    }

    /// <summary>
    /// The target angle is worked out once per run, from the destination known at the first tick.
    /// </summary>
    private void Initialize()
    {
        m_initialized = true;

        var squad = CurrentOwner as Squad;

        m_gUnit = squad.FirstUnit as GenericUnit;
        // ChildrenName must resolve to a transform under the unit, because the angle test reads it
        // every tick.
        m_transformToRotate = GenericTool.FindInChildren(m_gUnit.GameObject.transform, ChildrenName);

        Vector3 direction = m_gUnit.WantedDestination - m_gUnit.Position;
        // Offset is added before the degree conversion, so it is in radians.
        m_angleDestination = Mathf.Atan2(direction.z, direction.x) + Offset;
        m_angleDestination *= Mathf.Rad2Deg;
        // Example: a destination along +x gives 0°, stored as 180; along +z gives 90°, stored as
        // 90.
        m_angleDestination = (180 - m_angleDestination) % 360;
    }

    public override void Reset()
    {
        // Forces the angle to be recomputed on the next run.
        m_initialized = false;
    }

    /// <summary>
    /// Create a copy of the current node from scratch.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var clone = new RotateToDestination()
        {
            ChildrenName = this.ChildrenName,
            IsBlockingAction = this.IsBlockingAction,
            Offset = this.Offset,
            AnglePrecision = this.AnglePrecision,
        };
        return clone;
    }
}
