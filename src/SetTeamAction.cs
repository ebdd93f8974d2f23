/*
 * A behaviour-tree action that sets the current enemy team to the index TeamInformations gives for
 * TeamName, and succeeds at once.
 */
using System;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetTeamAction : BehaviorNode
{
    public string TeamName;

    protected override NodeState UpdateInternal()
    {
        TeamInformations.Instance.CurrentEnemyTeam = TeamInformations.Instance.GetEnemyIndex(TeamName);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetTeamAction() { TeamName = TeamName };
    }
}
