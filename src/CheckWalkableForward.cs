using UnityEngine;

/// <summary>
/// Check if the unit can walk forward.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class CheckWalkableForward : BehaviorNode
{
    /// <summary>
    /// Length of the ray.
    /// </summary>
    public float raylength = 15f;

    /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize { get { return new Vector2(310, 90); } }

    /// <summary>
    /// Specify a Color for the BehaviorNode.
    /// </summary>
    private static Color s_color = new Color(0.0f, 0.5f, 0.6f);

    /// <summary>
    /// Return the colo
    /// </summary>
    public override Color Color
    {
        get
        {
            //the return color.

            return s_color;
        }
    }

    public bool Collid = true;

    public bool forward = true;

    /// <summary>
    /// Update Block.
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        // The ray starts at the squad's centre of mass but takes its direction from the first
        // unit's facing, so the two may differ for spread-out squads.
        Squad squad = CurrentOwner as Squad;
        GenericUnit genericUnit = squad.FirstUnit as GenericUnit;

        // When forward is false the same check is made straight behind the unit.
        int direction = (forward) ? 1 : -1;

        Vector3 p = genericUnit.GameObject.transform.forward * direction;
        Vector3 p_normalized = p;
        p_normalized.Normalize();

        RaycastHit hit;
        Ray ray = new Ray(squad.CenterOfMass, p_normalized);
        Debug.DrawRay(ray.origin, raylength * ray.direction, Color.green, 10);
        // Only colliders on the "Not Walkable" layer within raylength count; other geometry never
        // blocks the check.
        if (Physics.Raycast(ray, out hit, raylength, 1 << LayerMask.NameToLayer("Not Walkable")))
        {
            // Collid inverts the result: true means "succeed when something blocks", false means
            // "succeed when the way is clear".
            if (Collid)
            {
                return NodeState.Success;
            }
            else
            {
                return NodeState.Fail;
            }
        }
        else
        {
            if (Collid)
            {
                return NodeState.Fail;
            }
            else
            {
                return NodeState.Success;
            }
        }
    }

    public override void Reset()
    {

    }

    /// <summary>
    /// Create a copy of the current node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        // Copies only the editable settings; the node keeps no runtime state.
        var clone = new CheckWalkableForward()
        {
            raylength = raylength,
            Collid = Collid,
            forward = forward
        };
        return clone;
    }
}
