/*
 * Tutorial behaviour-tree node that sets or clears the battle's tutorial pause from Pause, then
 * succeeds.
 */
using System;

[Serializable]
[CategorizeClass("Tuto")]
public class PauseGame : BehaviorNode
{
    public bool Pause;

    protected override NodeState UpdateInternal()
    {
        ClassicGameplay.Instance.TutoPause = Pause;
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new PauseGame() { Pause = Pause };
    }
}
