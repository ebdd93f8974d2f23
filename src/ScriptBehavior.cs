/*
 * Builds a behaviour tree from a script asset. Initialize must run first to store the asset and
 * tick frequency. Execute copies the asset's actions and root sequences into a new tree and
 * registers it with AIManager. Stop halts that tree and disables the component.
 */
using UnityEngine;

public class ScriptBehavior : MonoBehaviour
{
    public string BehaviorTreeName;

    private ScriptAsset m_asset;
    private float m_frequency;
    private BehaviorTree m_tree;

    public void Initialize(ScriptAsset asset, float frequency = 0.2f)
    {
        m_asset = asset;
        m_frequency = frequency;
    }

    public BehaviorTree Execute(IScriptOwner owner)
    {
        // Without Initialize, the asset is null and Execute logs an error and returns null.
        if (m_asset == null)
        {
            Logger.LogError("no script on " + name, LogLevel.Error, "NONE");
            return null;
        }

        // Each call builds a fresh tree from copies, leaving the asset's nodes untouched; a second
        // call replaces m_tree, so Stop then halts only the newest tree.
        m_tree = new BehaviorTree(owner, m_frequency);

        foreach (BehaviorNode node in m_asset.Actions)
        {
            m_tree.AddChild(node.Copy());
        }

        foreach (RootSequence root in m_asset.RootSequences)
        {
            m_tree.AddRootSequence(root.Copy() as RootSequence);
        }

        // An unnamed tree is only added, while a named one is registered and started by its name
        // at once.
        if (string.IsNullOrEmpty(BehaviorTreeName))
        {
            AIManager.Instance.AddBehaviorTree(m_tree);
        }
        else
        {
            AIManager.Instance.AddNamedBehaviorTree(BehaviorTreeName, m_tree);
            AIManager.Instance.PlayBehaviorTree(BehaviorTreeName);
        }

        return m_tree;
    }

    public void Stop()
    {
        if (m_tree != null)
        {
            m_tree.Stop();
        }

        enabled = false;
    }
}
