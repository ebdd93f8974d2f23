/*
 * Tries to unlock a boss card at BossGeneric.DeathPosition through DropConfig, then declares
 * victory with ClassicGameplay.SetVictory and succeeds, all in one update.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using Soldiers;
using AssemblyCSharp;

[Serializable]
[CategorizeClass("Micro/Gameplay/BOSS")]
public class VictoryBossAction : BehaviorNode
{
    [XmlIgnore]
    public override Color Color
    {
        get
        {
            return new Color(0.7f, 1f, 0f);
        }
    }

    protected override NodeState UpdateInternal()
    {
        // The unlock attempt always comes before SetVictory is called.
        DropConfig.TryUnlockBossCard(BossGeneric.DeathPosition);
        ClassicGameplay.Instance.SetVictory();
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        VictoryBossAction node = new VictoryBossAction();
        return node;
    }
}
