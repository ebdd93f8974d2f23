/// <summary>
/// Result of a behaviour-tree node's update: still running, succeeded or failed.
/// </summary>
public enum NodeState
{
    Running,
    Success,
    Fail
}
