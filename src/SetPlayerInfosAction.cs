/*
 * A behaviour-tree action that sets the player's index infos and then has SoldiersManager update
 * its player information, in that order.
 */
using System;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetPlayerInfosAction : BehaviorNode
{
    public int Index0;
    public int Index1;

    protected override NodeState UpdateInternal()
    {
        TeamInformations.Instance.SetPlayerIndexInfos(Index0, Index1);
        SoldiersManager.Instance.UpdatePlayerInformations();
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetPlayerInfosAction() { Index0 = Index0, Index1 = Index1 };
    }
}
