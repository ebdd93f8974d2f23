/*
 * Waits for a press near Point, then orders the current squad to move exactly to Point and
 * succeeds; until then it returns Running.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class TutoWaitRightClic : BehaviorNode
{
    public Vector3 Point;
    public float DistanceMax;

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(360, 130);
        }
    }

    protected override NodeState UpdateInternal()
    {
        // Returns Running once the screen input has been released for more than 0.3. A press that
        // is still down, or was released within that time, goes on to the position test.
        if (!InputsManager.Instance.InputScreen0.IsDown && InputsManager.Instance.InputScreen0.UnPressedTimer > 0.3)
        {
            return NodeState.Running;
        }

        var _Position = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position);
        // Example: with DistanceMax 5, a press landing 6 world units from Point keeps the node
        // waiting.
        if ((_Position - Point).magnitude > DistanceMax)
        {
            return NodeState.Running;
        }
        SoldiersManager.Instance.MoveCurrentSquad(Point);
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new TutoWaitRightClic() { Point = Point, DistanceMax = DistanceMax };
    }
}
