/*
 * Runs the ScriptBehavior on the same GameObject and passes itself as the IScriptOwner. It starts
 * at Start when StartDelay is zero, or from Update once the elapsed time passes the delay. Paused
 * and Resume are plain flags that script nodes set and read.
 */
using UnityEngine;

public class StartScriptBehavior : MonoBehaviour, IScriptOwner
{
    public float StartDelay;
    private float m_currentTime;
    private bool Started;
    public bool Enabled = true;

    private ScriptBehavior m_script;

    bool IScriptOwner.Enabled
    {
        get
        {
            return Enabled;
        }

        set
        {
            Enabled = value;
        }
    }

    public bool Paused
    {
        get;
        set;
    }

    public bool Resume
    {
        get;
        set;
    }

    void Start()
    {
        m_script = GetComponent<ScriptBehavior>();

        if (StartDelay == 0)
        {
            TryStartScript();
        }
    }

    private void TryStartScript()
    {
        if (m_script != null)
        {
            m_script.Execute(this);
            Started = true;
        }
    }

    public void Update()
    {
        if (Started)
        {
            return;
        }

        // The time check runs before this frame's delta is added. If no ScriptBehavior was found,
        // Started stays false and the start is retried every frame.
        if (m_currentTime > StartDelay)
        {
            TryStartScript();
        }

        m_currentTime += Time.deltaTime;
    }
}
