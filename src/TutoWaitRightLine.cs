/*
 * Waits until the player's last drawn line passes near five fixed points. It then replaces that
 * line with one running exactly through those points and moves the current squad along it. It
 * returns Running while no line exists or any point is out of reach.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class TutoWaitRightLine : BehaviorNode
{
    public Vector3 PointA;
    public Vector3 PointB;
    public Vector3 PointC;
    public Vector3 PointD;
    public Vector3 PointE;
    public float DistanceMax;

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(360, 230);
        }
    }    

    protected override NodeState UpdateInternal()
    {
        if(UI.Instance.LastLine == null)
        {
            return NodeState.Running;
        }
        
        List<Vector3> points = new List<Vector3>();
        points.Add(PointA);
        points.Add(PointB);
        points.Add(PointC);
        points.Add(PointD);
        points.Add(PointE);
        // For each fixed point the nearest line point is found. A single fixed point farther than
        // DistanceMax from all of them keeps the node running. A line with no points leaves the
        // minimum at float.MaxValue and so never passes.
        foreach(Vector3 point in points)
        {
            float distanceMin = float.MaxValue;
            for(int i=0;i< UI.Instance.LastLine.PointCount;i++)
            {
                var pointLine = UI.Instance.LastLine.GetPoint(i);
                float distance = Vector3.Distance(pointLine.Position, point);
                if(distance < distanceMin)
                {
                    distanceMin = distance;
                }
            }
            if(distanceMin > DistanceMax)
            {
                return NodeState.Running;
            }
        }
        LineNormal line = new LineNormal();
        foreach(Vector3 point in points)
        {
            line.AddPoint(point);
        }
        // Points are added in order from A to E, so the squad follows that order whichever way the
        // player drew.
        UI.Instance.LastLine = line;
        SoldiersManager.Instance.MoveCurrentSquad(line);
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new TutoWaitRightLine()
        {
            PointA = PointA,
            PointB = PointB,
            PointC = PointC,
            PointD = PointD,
            PointE = PointE,
            DistanceMax = DistanceMax
        };
    }
}
