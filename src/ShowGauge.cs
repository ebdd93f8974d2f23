/*
 * A behaviour-tree node that shows or hides the reserve gauge through the scene's "reserveManager"
 * object, by Show; it succeeds even when no such object exists.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class ShowGauge : BehaviorNode
{
    public bool Show;

    protected override NodeState UpdateInternal()
    {
        GameObject reserveManager = GameObject.Find("reserveManager");
        if (reserveManager != null)
        {
            reserveManager.GetComponent<ReserveManager>().ActiveReserve(Show);
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new ShowGauge() { Show = Show };
    }
}
