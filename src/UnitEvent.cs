using System;
using UnityEngine;

/// <summary>
/// A named effect that a unit plays on one of its children: over Duration, the child moves, turns and scales by these amounts
/// times the curve, and the sound plays. A looping event runs until it is stopped.
/// </summary>
[Serializable]
public class UnitEvent
{
    public string Name;
    public float Duration = 1f;
    public bool Loop;
    public AnimationCurve Curve;
    public Vector3 Position;
    public Vector3 Rotation;
    public Vector3 Scale;
    public string SoundName;
}
