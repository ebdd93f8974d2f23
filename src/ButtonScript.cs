/*
 * A trigger button that, when executed, passes itself to the ScriptBehavior on the same object and
 * then turns itself off; the IScriptOwner Enabled flag reads and writes the base button's Enabled.
 */
using UnityEngine;

class ButtonScript : TactileWars.Button, IScriptOwner
{
    #region IScriptOwner Members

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

    #endregion

    public override void Execute()
    {
        var script = this.GetComponent<ScriptBehavior>();

        if (script == null)
        {
            Logger.LogError("There's no script attached to the trigger " + this.name);
        }
        else
        {
            script.Execute(this);
        }

        // Enabled is cleared even when no script was found, so every Execute call leaves the
        // trigger switched off.
        this.Enabled = false;
    }

    #region IScriptOwner Members


    bool IScriptOwner.Enabled
    {
        get
        {
            return this.Enabled;
        }
        set
        {
            this.Enabled = value;
        }
    }

    #endregion
}
