/// <summary>
/// Permet de débloquer le bouton "Envoyer Boss"
/// </summary>
public class BossEnableNode : TechTreeNode
{
	/// <summary>
	/// Le boss est disponible au QG (si le tuto est validé)
	/// </summary>
	public override void ApplyEffect()
	{
        // Only moves step 1 to 2. It does nothing before DailyBossEnableNode has run, or when
        // applied again.
        if(GameTools.Player.BossTutoStep == 1)
            GameTools.Player.BossTutoStep = 2;
    }

    /// <summary>
    /// Only make sense if you're applying a multiplaying bonus
    /// </summary>
    public override void UnApplyEffect()
    {
    }

} 
