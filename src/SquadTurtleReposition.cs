/*
 * Records unit positions during a forced kill and slides units back to them afterward; every
 * update returns Success. The first tick ForceKillUnits is seen latches m_killingUnits and stores
 * the start time. While latched, each tick re-snapshots each unit's local position shifted 1.25 on
 * local z if ForceKillUnits is still set or the unit count is not divisible by NumberUnitPerLine.
 * Otherwise units are lerped toward their snapshot by index.
 */
using System;
using System.Collections.Generic;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadTurtleReposition : BehaviorNode
{
    //KILL
    private List<UnityEngine.Vector3> m_presentUnitsPosition = new List<UnityEngine.Vector3>();
    public int NumberUnitPerLine = 2;
    public float SpeedReposition = .2f;
    private bool m_killingUnits = false;
    private float startTime;
    private float speed = 1.0f;

    public SquadTurtleReposition()
    {
    }

    public SquadTurtleReposition(int numberUnit, float speedReposition)
    {
        NumberUnitPerLine = numberUnit;
        SpeedReposition = speedReposition;
    }

    protected override NodeState UpdateInternal()
    {
        Squad currentOwner = BehaviorNode.CurrentOwner as Squad;
        if (!m_killingUnits)
        {
            if (currentOwner.ForceKillUnits)
            {
                m_killingUnits = true;
                startTime = UnityEngine.Time.time;
            }
        }
        else if (!currentOwner.ForceKillUnits && currentOwner.Units.Count % NumberUnitPerLine == 0)
        {
            int count = 0;
            foreach (Unit unit in currentOwner.Units)
            {
                UnityEngine.Vector3 currentPos = unit.GameObject.transform.localPosition;
                // Snapshots are matched by index, so there must be at least as many snapshots as
                // units or the indexer throws.
                UnityEngine.Vector3 destination = m_presentUnitsPosition[count];
                // t = (now - startTime) * SpeedReposition, clamped to 1 by Lerp: a kill started at
                // 10 s gives 0.6 at 13 s with speed 0.2, and arrival at 15 s. startTime marks the
                // kill start, not the reposition start.
                unit.GameObject.transform.localPosition = UnityEngine.Vector3.Lerp(currentPos, destination, ((UnityEngine.Time.time - startTime) * SpeedReposition));

                // Each iteration overwrites the latch, so only the last unit's arrival decides
                // whether it clears.
                if (unit.GameObject.transform.localPosition == destination)
                {
                    m_killingUnits = false;
                }
                else
                {
                    m_killingUnits = true;
                }
                count++;
            }
        }
        else
        {
            m_presentUnitsPosition.Clear();
            foreach (Unit unit in currentOwner.Units)
            {
                UnityEngine.Vector3 currentUnitPosition = new UnityEngine.Vector3(unit.GameObject.transform.localPosition.x, unit.GameObject.transform.localPosition.y, unit.GameObject.transform.localPosition.z + 1.25f);
                m_presentUnitsPosition.Add(currentUnitPosition);
            }
        }

        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SquadTurtleReposition(NumberUnitPerLine, SpeedReposition)
        {
            NumberUnitPerLine = NumberUnitPerLine,
            SpeedReposition = SpeedReposition,
        };
    }
}
