/*
 * Behaviour-tree node that plays the named sound through AudioController and succeeds in the same
 * update.
 */
using System;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class PlaySound : BehaviorNode
{
    public string SoundName;

    protected override NodeState UpdateInternal()
    {
        AudioController.Play(SoundName);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new PlaySound() { SoundName = SoundName };
    }
}
