/*
 * Runs a set of behaviour nodes on a timer and holds the data they share during a run. Update adds
 * elapsed time, and when Frequency seconds have built up it publishes itself and its Owner through
 * static fields, ticks either TempRoot or every child, and only then applies any Reset or
 * LoopFromRoot requested during that tick. Named root sequences can be started as child trees
 * whose Owner is this tree, and child trees send out-object calls up to the top tree so related
 * trees share one store. Global variables are kept for each tree and cleared only by a full reset.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BehaviorTree : IScriptOwner
{
    public BehaviorTree(object owner, float frequency)
    {
        // Name is a fresh random Guid string, so each tree instance gets a different one.
        Name = Guid.NewGuid().ToString();

        Owner = owner;
        Frequency = frequency;
        m_children = new List<BehaviorNode>();
        m_outObjects = new Dictionary<string, List<object>>();
        m_rootSequences = new Dictionary<string, RootSequence>();
    }

    #region Properties

    public object Owner
    {
        get;
        set;
    }

    /// <summary>
    /// While this is set, Update ticks only this node, the children are not updated and Done is
    /// never set by the tick.
    /// </summary>
    public TempRoot TempRoot
    {
        get;
        set;
    }

    public object Parameter
    {
        get;
        set;
    }

    public string Name;

    public bool Enabled
    {
        get { return m_enabled; }
        set
        {
            m_enabled = value;
        }
    }

    public bool Paused
    {
        get { return m_paused; }
        set
        {
            m_paused = value;
        }
    }

    public bool Resume
    {
        get { return m_resume; }
        set
        {
            m_resume = value;
        }
    }

    #endregion

    /// <summary>
    /// Seconds of accumulated time needed between two ticks of the nodes.
    /// </summary>
    public float Frequency = 0.5f;

    public List<BehaviorNode> m_children;
    private Dictionary<string, object> m_globalVars = new Dictionary<string, object>();
    /// <summary>
    /// Static and set at the start of every tick, so nodes reach the tree that is running them
    /// through this field.
    /// </summary>
    public static BehaviorTree CurrentTree;
    public bool IgnoreTimeScale;
    /// <summary>
    /// Maps a destination node Guid to the objects other nodes have sent to it.
    /// </summary>
    private readonly Dictionary<string, List<object>> m_outObjects;
    /// <summary>
    /// Keyed by each sequence's Guid, while lookups by name scan the values.
    /// </summary>
    public Dictionary<string, RootSequence> m_rootSequences;

    private bool m_done;
    private bool m_needReset;
    private bool m_needLoopFromRoot;

    private float m_timer;

    private bool m_enabled;
    private bool m_paused;
    private bool m_resume;


    public bool Done
    {
        get { return m_done; }
    }

    public List<BehaviorNode> GetActions()
    {
        return m_children;
    }

    public List<RootSequence> GetRootSequences()
    {
        return new List<RootSequence>(m_rootSequences.Values);
    }

    public RootSequence FindSequence(string sequenceName)
    {
        foreach (RootSequence rs in m_rootSequences.Values)
        {
            if (string.Compare(rs.Name, sequenceName, true) == 0)
            {
                return rs;
            }
        }
        return null;
    }

	public void Update()
    {
        if (Done)
        {
            return;
        }

        if (IgnoreTimeScale)
        {
            // Adds a fixed step of about one 60 Hz frame on each call, so the tick rate follows
            // the number of Update calls and ignores Time.timeScale.
            m_timer += 0.016f;
        }
        else
        {
            m_timer += Time.deltaTime;
        }

        if (m_timer < Frequency)
        {
            return;
        }

        // Any time beyond Frequency is dropped: with Frequency 0.5 and steps of 0.2, the third
        // call reaches 0.6, ticks, and restarts from 0 instead of keeping 0.1.
        m_timer = 0;

        CurrentTree = this;
        BehaviorNode.CurrentOwner = Owner;

        if (TempRoot != null)
        {
            TempRoot.Update();
        }
        else
        {
            int succeededChildCount = 0;
            foreach (BehaviorNode child in m_children)
            {
                if (child.Update() == NodeState.Success)
                {
                    succeededChildCount++;
                }
            }

            // The tree completes only when every child returns Success in the same tick; with no
            // children, 0 equals 0 and it completes on its first tick.
            if (succeededChildCount == m_children.Count)
            {
                m_done = true;
            }
        }

        // Reset and LoopFromRoot requests are applied here, after all nodes have ticked, so a node
        // can ask for them while the tree is still iterating its children.
        if (m_needReset)
        {
            InternalReset();
        }

        if (m_needLoopFromRoot)
        {
            InternalLoopFromRoot();
        }
    }

    public void AddChild(BehaviorNode child)
    {
        m_children.Add(child);
    }

    public void Reset()
    {
        // Only sets a flag; the reset runs at the end of a tick that gets past the Done and
        // Frequency checks.
        m_needReset = true;
    }

    internal void LoopFromRoot()
    {
        m_needLoopFromRoot = true;
    }

    private void InternalReset()
    {
        foreach (BehaviorNode child in m_children)
        {
            child.Reset();
        }

        m_timer = 0;
        m_done = false;
        m_needReset = false;
        // Global variables are cleared only by a full reset, while InternalLoopFromRoot keeps
        // them.
        m_globalVars.Clear();
    }

    private void InternalLoopFromRoot()
    {
        foreach (BehaviorNode child in m_children)
        {
            child.LoopFromRoot();
        }

        m_timer = 0;
        m_done = false;
        m_needLoopFromRoot = false;
    }

    public void AddOutObject(string nodeGuid, object obj)
    {
        // A tree owned by another tree passes the call up, so all trees started from one root
        // sequence chain write into the top tree's store.
        BehaviorTree tree = Owner as BehaviorTree;
        if (tree != null)
        {
            tree.AddOutObject(nodeGuid, obj);
            return;
        }

        List<object> outObject;
        if (!m_outObjects.TryGetValue(nodeGuid, out outObject))
        {
            outObject = new List<object>();
            m_outObjects.Add(nodeGuid, outObject);
        }
        outObject.Add(obj);
    }

    public void ClearOutObject(string nodeGuid)
    {
        BehaviorTree tree = Owner as BehaviorTree;
        if (tree != null)
        {
            tree.ClearOutObject(nodeGuid);
            return;
        }

        List<object> outObject;
        if (!m_outObjects.TryGetValue(nodeGuid, out outObject))
        {
            // A missing key gets an empty list here, so after a clear GetOutObject returns an
            // empty list rather than null.
            outObject = new List<object>();
            m_outObjects.Add(nodeGuid, outObject);
        }
        outObject.Clear();
    }

    public List<object> GetOutObject(string nodeGuid)
    {
        BehaviorTree tree = Owner as BehaviorTree;

        if (tree != null)
        {
            return tree.GetOutObject(nodeGuid);
        }

        List<object> outObject;

        if (m_outObjects.TryGetValue(nodeGuid, out outObject))
        {
            return outObject;
        }

        // Returns null when nothing has ever been added or cleared under this Guid.
        return null;
    }

	public void AddRootSequence(RootSequence rootSequence)
    {
        // Dictionary.Add throws when another sequence with the same Guid is already registered.
        m_rootSequences.Add(rootSequence.Guid, rootSequence);
    }

	public BehaviorTree PlayRootSequence(string name)
    {
        RootSequence seq = GetRootSequenceByname(name);
        if (seq == null)
        {
            return null;
        }

        // Starts the sequence in a new tree that ticks at 0.016 s and is owned by this tree; the
        // same RootSequence instance is added rather than a copy, so its state is shared with
        // every other tree running it.
        BehaviorTree behaviorTree = new BehaviorTree(this, 0.016f);
        behaviorTree.AddChild(seq);

        AIManager.Instance.AddBehaviorTree(behaviorTree);

        return behaviorTree;
    }

    public void PlayParalleleRootSequence(string guid, float frequency, object owner = null)
    {
        RootSequence seq;

        if (m_rootSequences.TryGetValue(guid, out seq))
        {
            BehaviorTree behaviorTree = new BehaviorTree(this, frequency);
            behaviorTree.AddChild(seq);

            // Replacing Owner with something other than a tree also stops out-object calls from
            // passing up to this tree.
            if (owner != null)
            {
                behaviorTree.Owner = owner;
            }

            AIManager.Instance.AddBehaviorTree(behaviorTree);
        }
        else
        {
            Logger.LogError("can't find sequence" + guid, LogLevel.Error, "NONE");
        }
    }

    private RootSequence GetRootSequenceByname(string name)
    {
        foreach (RootSequence seq in m_rootSequences.Values)
        {
            // Requires an exact, case-sensitive match, unlike FindSequence, which ignores case.
            if (seq.Name == name)
            {
                return seq;
            }
        }

        return null;
    }

    public void Stop()
    {
        m_done = true;
    }

    public void AddGlobalVar(string name, object o)
    {
        if (m_globalVars.ContainsKey(name))
        {
            m_globalVars[name] = o;
        }
        else
        {
            m_globalVars.Add(name, o);
        }
    }

    public object GetGlobalVar(string name)
    {
        if (m_globalVars.ContainsKey(name))
        {
            return m_globalVars[name];
        }

        // A missing name gives a boxed int 0, not null.
        return 0;
    }
}
