using System.Collections.Generic;

/// <summary>
/// The tank strike of the colour war's enemy: the same strike, on the player's squads.
/// </summary>
public class EnemyTankInvocation : LaunchTankInvocationAnimation
{
    protected override List<Squad> GetTargets()
    {
        return SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
    }
}
