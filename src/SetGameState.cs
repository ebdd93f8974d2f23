/*
 * A behaviour-tree action that writes State into ClassicGameplay.Instance.State and succeeds at
 * once.
 */
using System;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetGameState : BehaviorNode
{
    public ClassicGameplay.GameState State;

    protected override NodeState UpdateInternal()
    {
        ClassicGameplay.Instance.State = State;
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetGameState() { State = State };
    }
}
