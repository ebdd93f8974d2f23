/*
 * Starts or stops a panic effect on the squad returned by GetSquad(0, 0). With Stop false, each
 * non-null unit gets a UnitAnimationWave named panic. With Stop true, every animation on each unit
 * is cleared. Either way it succeeds in the same update.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using Soldiers;
using AssemblyCSharp;

[Serializable]
[CategorizeClass("Tuto")]
public class TutoPanic : BehaviorNode
{
    public bool Stop;


    protected override NodeState UpdateInternal()
    {
        var squad = SoldiersManager.Instance.GetSquad(0, 0);
        if(Stop)
        {
            foreach (Unit s in squad.Units)
            {
                if (s == null)
                {
                    continue;
                }
                // Clear removes all of the unit's animations, not only the panic wave.
                s.Animations.Clear();
            }
        }
        else
        {
            foreach (Unit s in squad.Units)
            {
                if (s == null)
                {
                    continue;
                }
                s.Animations.Add(new UnitAnimationWave("panic", float.MaxValue, 0.3f, 10f, 0.0f, 1.0f));
            }
        }
        
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new TutoPanic() { Stop = Stop };
    }
}
