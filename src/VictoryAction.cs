/*
 * Declares victory through ClassicGameplay.SetVictory. When boss mode is active, it first starts
 * the BossMode script and waits until that script is done. It then waits up to 2 seconds of real
 * time while CommonLoader.PiecesCircle2 is above zero. The private fields carry the boss tree and
 * the deadline between updates.
 */
using Soldiers;
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class VictoryAction : BehaviorNode
{
    bool m_initialized = false;
    float m_timeToEnd;
    BehaviorTree m_bossScript;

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
        if (ClassicGameplay.BossModeActive != ClassicGameplay.BossModeState.None)
        {
            //executing vanilla behavior for boss
            if(m_bossScript == null)
            {                
                // Runs once, because m_bossScript stays set afterwards and later updates only poll
                // Done.
                GameHistoriesManager.Instance.StartBossFight();
                ScriptBehavior scriptBehavior = new GameObject().AddComponent<ScriptBehavior>();
                ScriptAsset scriptAsset = ScriptAssetsManager.GetScript("BossMode");
                scriptBehavior.Initialize(scriptAsset, 0.05f);
                scriptBehavior.BehaviorTreeName = "BossMode";
                m_bossScript = scriptBehavior.Execute(null);
                if(m_bossScript == null)
                {
                    DebugLogger.Logger.LogError("bossScript is null", LogLevel.Error, "NONE");
                }
            }
            if(!m_bossScript.Done)
            {
                return NodeState.Running;
            }
            
        }

        if(!m_initialized)
        {
            m_initialized = true;
            // realtimeSinceStartup is unaffected by time scaling. The deadline is set on the first
            // update that gets past the boss check.
            m_timeToEnd = Time.realtimeSinceStartup + 2.0f;
        }

        // Example: a first check at 10.0 sets the deadline to 12.0. With PiecesCircle2 still
        // positive the node runs until 12.0; with it at 0 it wins at once.
        if(CommonLoader.PiecesCircle2 > 0 && Time.realtimeSinceStartup < m_timeToEnd)
        {
            return NodeState.Running;
        }

        ClassicGameplay.Instance.SetVictory();
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        VictoryAction node = new VictoryAction();
        return node;
    }
}
