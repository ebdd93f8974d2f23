using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named animation of a SpriteAnimable: its parts play over AnimDuration, then NextAnimationName follows (or it loops).
/// </summary>
[Serializable]
public class SpriteAnimableAnimation
{
    public string Name;
    public float AnimDuration = 1f;
    public string NextAnimationName;
    public bool Loop;
    public List<SpritePartAnimable> AnimableParts = new List<SpritePartAnimable>();

    public SpritePartAnimable GetAnimablePart(GameObject part)
    {
        return AnimableParts.Find(animablePart => animablePart.Part == part);
    }
}
