public class BossResistanceNode : TechTreeNode
{
	public int Resistance;

	/// <summary>
	/// A node must implement the method to apply the effect
	/// </summary>
	public override void ApplyEffect()
	{
        // Assigns rather than adds, so the last applied node's Resistance replaces any earlier
        // bonus.
        GlobalsVariables.BossResitanceBonus = Resistance;
    }

    /// <summary>
    /// Only make sense if you're applying a multiplaying bonus
    /// </summary>
    public override void UnApplyEffect()
    {
	}
} 
