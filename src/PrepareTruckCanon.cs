using UnityEngine;

/// <summary>
/// Prepare the Truck for shooting
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class PrepareTruckCanon : BehaviorNode, IOutableBehavior
{
    /// <summary>
    /// Prefix of the shooter.
    /// </summary>
    public string Prefix;

    /// <summary>
    /// Number of shooter.
    /// </summary>
    public int ShooterCount;

    /// <summary>
    /// Destination of the output binding.
    /// </summary>
    private string m_nodeDestinationGuid;

    /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize { get { return new Vector2(310, 120); } }

    public bool BothSide;

    /// <summary>
    /// Is the node state running?
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        GenericUnit unit = squad.FirstUnit as GenericUnit;

        // Clearing first stops transforms from earlier ticks piling up in the output list.
        ClearOutObject();

        // Mathf.Sign never returns 0, so a target dead ahead is treated as on the right.
        int orientation = GetOrientation(unit, squad);

        string wantedShooterList = string.Empty;
        if (orientation < 0)
        {
            wantedShooterList = "Left_00";
        }
        else
        {
            wantedShooterList = "Right_00";
        }

        // BothSide ignores orientation and outputs both sides' positions, left first.
        if(BothSide)
        {
            // ShooterCount is squared: ShooterCount 2 looks up four keys, Prefix + "Left_001" to
            // Prefix + "Left_004". From the tenth key on the suffix grows, e.g. "Left_0010".
            for (int j = 0; j < ShooterCount * ShooterCount; j++)
            {
                AddOutObject(unit.ReferencePositions[Prefix + "Left_00" + (j + 1).ToString()]);
            }

            for (int j = 0; j < ShooterCount * ShooterCount; j++)
            {
                AddOutObject(unit.ReferencePositions[Prefix + "Right_00" + (j + 1).ToString()]);
            }
        }
        else
        {
            for (int j = 0; j < ShooterCount * ShooterCount; j++)
            {
                // Each key must exist in ReferencePositions, so the prefab needs ShooterCount²
                // positions per used side.
                AddOutObject(unit.ReferencePositions[Prefix + wantedShooterList + (j + 1).ToString()]);
            }
        }
        return NodeState.Success;
    }

    /// <summary>
    /// Returns -1 when the target point lies to one side of the unit's forward axis and 1
    /// otherwise.
    /// </summary>
    private int GetOrientation(GenericUnit genericUnit, Squad squad)
    {
        Vector3 target = genericUnit.TargetPoint;

        Vector3 forward = genericUnit.GameObject.transform.forward;

        Vector3 toTarget = target - squad.CenterOfMass;

        float angle = GenericTool.AngleSigned(toTarget, forward, Vector3.up);

        return (int)Mathf.Sign(angle);
    }
    #region IOutputableBehavior
    /// <summary>
    /// Guid of the destination of the ouput binding.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return this.m_nodeDestinationGuid; }
        set { this.m_nodeDestinationGuid = value; }
    }
    #endregion

    /// <summary>
    /// Create a copy of the current node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        //Copy this node.
        var clone = new PrepareTruckCanon()
        {
            Prefix = Prefix,
            ShooterCount = ShooterCount
        };

        //Add the NodeDestinationGuid field to the clone.
        clone.NodeDestinationGuid = this.NodeDestinationGuid;
        // BothSide is copied along with the other settings so clones keep the same side choice.
        clone.BothSide = BothSide;

        return clone;
    }
}
