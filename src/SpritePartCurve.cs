using System;
using UnityEngine;

/// <summary>
/// One animated value of a sprite part: Curve(time) * Amplitude + Offset.
/// </summary>
[Serializable]
public class SpritePartCurve
{
    public AnimationCurve Curve;
    public float Amplitude = 1f;
    public float Offset;

    public float Evaluate(float time)
    {
        return Curve.Evaluate(time) * Amplitude + Offset;
    }
}
