/*
 * A behaviour-tree action that spawns a "Go" arrow ahead of the current squad, pointing in one of
 * four diagonal world directions, and succeeds at once.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class GoAction : BehaviorNode
{
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    public Direction Orientation;

    public static GameObject CreateGo(Direction direction)
    {
        Vector3 forward;
        switch (direction)
        {
            // The directions are diagonals in x and z, so Up points along both +x and +z.
            case Direction.Up: forward = new Vector3(1, 0, 1); break;
            case Direction.Down: forward = new Vector3(-1, 0, -1); break;
            case Direction.Left: forward = new Vector3(-1, 0, 1); break;
            default: forward = new Vector3(1, 0, -1); break;
        }

        Squad squad = SoldiersManager.Instance.CurrentSquad;
        // Without a current squad, the arrow is placed around the world origin.
        Vector3 position = squad != null ? squad.CenterOfMass : Vector3.zero;

        // The offset is 5 times an unnormalised diagonal, about 7.07 units from the centre; the
        // method returns null if the prefab fails to load.
        return GameObjectExtension.Instantiate("Feedbacks/Go", position + forward * 5, Quaternion.LookRotation(forward));
    }

    protected override NodeState UpdateInternal()
    {
        CreateGo(Orientation);
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new GoAction() { Orientation = Orientation };
    }
}
