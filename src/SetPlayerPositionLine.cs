/*
 * A behaviour-tree action that spreads the first player squad's units evenly along a line between
 * two named spawn points and then recomputes the centre.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Tuto")]
public class SetPlayerPositionLine : BehaviorNode
{
    public string StartTagName;
    public string EndTagName;

    protected override NodeState UpdateInternal()
    {
        Vector3 start = GameplayHelper.GetSpawnPoint(StartTagName).position;
        Vector3 end = GameplayHelper.GetSpawnPoint(EndTagName).position;
        Squad squad = SoldiersManager.Instance.GetSquad(0, 0);
        int count = squad.Units.Count;

        for (int i = 0; i < count; i++)
        {
            // Three units get t = 0, 0.5 and 1, so they sit at the start, the middle and the end;
            // a single unit goes to the midpoint instead of dividing by zero.
            squad.Units[i].InitializePosition(Vector3.Lerp(start, end, count > 1 ? (float)i / (count - 1) : 0.5f));
        }

        squad.ComputeCenterOfMass();
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SetPlayerPositionLine() { StartTagName = StartTagName, EndTagName = EndTagName };
    }
}
