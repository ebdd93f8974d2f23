/// <summary>
/// Permet de débloquer le boss quotidien.
/// </summary>
public class DailyBossEnableNode : TechTreeNode
{
    /// <summary>
    /// Le boss quotidien est disponible a l'installation de cet upgrade
    /// </summary>
    public override void ApplyEffect()
    {
        // Runs only from step 0, so the tooltip is added once. Step 1 is what BossEnableNode waits
        // for.
        if(GameTools.Player.BossTutoStep == 0)
        {
            GameTools.Player.AddTooltip(7); 
            GameTools.Player.BossTutoStep = 1; 
        }
    }

    /// <summary>
    /// Only make sense if you're applying a multiplaying bonus
    /// </summary>
    public override void UnApplyEffect()
    {
    }

}
