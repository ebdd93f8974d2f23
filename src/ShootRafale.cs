using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Make a truck shoot.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class ShootRafale : BehaviorNode, IInableBehavior
{
    /// <summary>
    /// Number of Effective Shooter
    /// </summary>
    public int EffectiveShooterCount = 100;

    /// <summary>
    /// Number of shoot for one shooter.
    /// </summary>
    public int ShootCount = 9;

    /// <summary>
    /// The cooldown between two consecutives shoots. 
    /// </summary>
    public float ShootCooldown = 0.3f;

    /// <summary>
    /// The minimal range to shoot. (If the target is closer it will not shoot) 
    /// </summary>
    public float RangeMin = 6f;

    /// <summary>
    /// The maximum range to shoot. 
    /// </summary>
    public float RangeMax = 20f;

    #region OnInspector variables.
    /// <summary>
    /// Default constructor.
    /// </summary>
    public ShootRafale() { }

        /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize { get { return new Vector2(310, 120); } }

    #endregion

    /// <summary>
    /// Is the node state running?
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        GenericUnit unit = squad.FirstUnit as GenericUnit;

        int orientation = GetOrientation(unit, squad);

        // The out-objects are the transforms bound to this node's Guid, e.g. the reference
        // positions output by PrepareTruckCanon.
        List<System.Object> outObject = BehaviorTree.CurrentTree.GetOutObject(Guid);
        // The sound name includes the unit's level, so each level needs its own sound entry.
        AudioController.Play("Fight_Veh_Van0" + unit.Level + "_Shoot_Rnd");
        for (int i = 0; i < outObject.Count; i++)
        {
            // Entries that are not Transforms are skipped, but still use up an index i.
            Transform t = outObject[i] as Transform;
            if (t == null)
            {
                continue;
            }

            // One pooled shooter is spawned per position and parented to it with a zero local
            // pose, so it follows that position.
            GameObject go = PoolManager.Spawn(Resources.Load("GenericUnit/RafaleShooter") as GameObject);

            go.transform.parent = t;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            // The macro tile index is passed only when the squad has macro information.
            if (squad.MacroItemInformations != null)
            {
                go.GetComponent<ShooterRafale>().Initialise(unit, ShootCount, ShootCooldown, RangeMin, RangeMax, squad.MacroItemInformations.MacroTileIndex);
            }
            else
            {
                go.GetComponent<ShooterRafale>().Initialise(unit, ShootCount, ShootCooldown, RangeMin, RangeMax);
            }

            // Shooters beyond EffectiveShooterCount wrap around. Example: with 100, shooter 105
            // gets slot 5, limit √100 = 10, and plays effects only.
            go.GetComponent<ShooterRafale>().SetShootLimitation(i % EffectiveShooterCount, (int)Mathf.Sqrt(EffectiveShooterCount));
            if (i >= EffectiveShooterCount)
                go.GetComponent<ShooterRafale>().FXOnly = true;

            go.GetComponent<ShooterRafale>().FXOnly = i >= EffectiveShooterCount;
        }

        return NodeState.Success;
    }

    /// <summary>
    /// Returns 0 when there is no player squad or unit; otherwise -1 or 1, since Mathf.Sign never
    /// gives 0.
    /// </summary>
    private int GetOrientation(GenericUnit genericUnit, Squad squad)
    {
        if (SoldiersManager.Instance.GetSquad(0) == null || SoldiersManager.Instance.GetSquad(0).FirstUnit == null)
        {
            return 0;
        }

        Vector3 target = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position;

        Vector3 forward = genericUnit.GameObject.transform.forward;

        Vector3 p_normalized = target - squad.CenterOfMass;

        float angle = GenericTool.AngleSigned(p_normalized, forward, Vector3.up);
        int orientation = (int)Mathf.Sign(angle);

        return orientation;
    }

    /// <summary>
    /// Create a copy of the current node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        // Only settings are copied; spawned shooters belong to the node that spawned them.
        var clone = new ShootRafale()
        {
            ShootCount = this.ShootCount,
            ShootCooldown = this.ShootCooldown,
            RangeMin = this.RangeMin,
            RangeMax = this.RangeMax,
            EffectiveShooterCount = this.EffectiveShooterCount,
        };
        return clone;
    }
}
