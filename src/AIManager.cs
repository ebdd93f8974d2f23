/*
 * Keeps one scene-wide component that ticks behavior trees every frame and holds a table of named
 * float variables that nodes read and write. Trees run from two lists: unnamed trees added
 * directly, and named trees that are first registered in a stored dictionary and then started or
 * stopped by name. Each Update ticks every tree in both lists and drops those whose Done flag is
 * set. Awake creates the lists and the variable table, so no other method works before it has run.
 */
using System.Collections.Generic;
using UnityEngine;
using Logger = DebugLogger.Logger;

public class AIManager : MonoBehaviour {

    public Dictionary<string, float> Variables;

    static AIManager s_instance;
    /// <summary>
    /// Returns the current instance, or null when none is set, without searching the scene or
    /// creating one as Instance does.
    /// </summary>
    public static AIManager GetInstanceWithoutCreate
    {
        get { return s_instance; }
    }

    public static AIManager Instance
    {
        get
        {
            if (s_instance != null)
            {
                return s_instance;
            }

            // Reuses a component already in the scene if there is one, and only otherwise builds a
            // new GameObject. AddComponent runs Awake at once, so the lists exist before the
            // getter returns.
            s_instance = FindObjectOfType(typeof(AIManager)) as AIManager;
            if (s_instance == null)
            {
                s_instance = new GameObject("AIManager").AddComponent<AIManager>();
            }
            return s_instance;
        }
    }

    void OnDestroy()
    {
        // Clearing the static makes the next Instance access search or create again instead of
        // handing out a destroyed component.
        s_instance = null;
    }
    public float GetVariable(string variableName)
    {
        // An unknown name reads as 0, so a condition comparing against 0 also matches a variable
        // that was never set.
        if (!Variables.ContainsKey(variableName))
            return 0;
        else
            return Variables[variableName];
    }

    void Awake()
    {
        m_behaviorTrees = new List<BehaviorTree>();
        m_namedBehaviorTree = new List<BehaviorTree>();
        m_storedBehaviorTree = new Dictionary<string, BehaviorTree>();
        Variables = new Dictionary<string, float> ();
    }

    void Update()
    {
        // Walks backwards so that RemoveAt(i) only shifts entries that were already visited this
        // frame.
        for (int i = m_behaviorTrees.Count - 1; i >= 0; --i)
        {
            m_behaviorTrees[i].Update();
            if (m_behaviorTrees[i].Done)
            {
                m_behaviorTrees.RemoveAt(i);
            }
        }

        for (int i = m_namedBehaviorTree.Count - 1; i >= 0; --i)
        {
            m_namedBehaviorTree[i].Update();
            if (m_namedBehaviorTree[i].Done)
            {
                m_namedBehaviorTree.RemoveAt(i);
            }
        }
    }

    public void AddBehaviorTree(BehaviorTree behaviorTree)
    {
        m_behaviorTrees.Add(behaviorTree);
    }

    public void RemoveBehaviorTree(BehaviorTree behaviorTree)
    {
        m_behaviorTrees.Remove(behaviorTree);
    }

    public void AddNamedBehaviorTree(string behaviorTreeName, BehaviorTree behaviorTree)
    {
        // Dictionary.Add throws on a name already stored. The entry stays until StopBehaviorTree
        // is called with FullStop.
        m_storedBehaviorTree.Add(behaviorTreeName, behaviorTree);
    }

    public void PlayBehaviorTree(string behaviorTreeName)
    {
        if (!m_storedBehaviorTree.ContainsKey(behaviorTreeName))
        {
            Logger.LogError("there's no named behavior tree with this name : " + behaviorTreeName);
            return;
        }

        // A name that is already running is ignored, so repeated calls never tick the same tree
        // twice per frame. The stored object itself is queued, so a replay continues with that
        // object's state.
        if (GetNamedBehaviorTree(behaviorTreeName) != null)
            return;

        BehaviorTree behaviorTree = m_storedBehaviorTree[behaviorTreeName];
        behaviorTree.Name = behaviorTreeName;
        m_namedBehaviorTree.Add(behaviorTree);
    }

    public void StopBehaviorTree(string behaviorTreeName, bool FullStop=false)
    {
        if (!m_storedBehaviorTree.ContainsKey(behaviorTreeName))
        {
            Logger.LogError("there's no named behavior tree with this name : " + behaviorTreeName);
            return;
        }

        // Without FullStop only the running entry goes; the stored tree stays, so PlayBehaviorTree
        // can start it again.
        RemoveNamedBehaviorTree(behaviorTreeName);

        if(FullStop)
        {
            m_storedBehaviorTree.Remove (behaviorTreeName);
        }
    }

    private BehaviorTree GetNamedBehaviorTree(string behaviorTreeName)
    {
        for (int i = 0; i < m_namedBehaviorTree.Count; ++i)
        {
            BehaviorTree behaviorTree = m_namedBehaviorTree[i];
            if (behaviorTree.Name == behaviorTreeName)
                return behaviorTree;
        }

        return null;
    }

    private void RemoveNamedBehaviorTree(string behaviorTreeName)
    {
        // Removes every running entry carrying the name, walking backwards for the same reason as
        // in Update.
        for (int i = m_namedBehaviorTree.Count-1; i >= 0; --i)
        {
            BehaviorTree behaviorTree = m_namedBehaviorTree[i];
            if (behaviorTree.Name == behaviorTreeName)
                m_namedBehaviorTree.RemoveAt(i);
        }
    }

    List<BehaviorTree> m_behaviorTrees;

    List<BehaviorTree> m_namedBehaviorTree;
    Dictionary<string, BehaviorTree> m_storedBehaviorTree;
}
