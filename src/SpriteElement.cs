using System;
using UnityEngine;

/// <summary>
/// A named picture of a batch's atlas and where it lies in the atlas texture.
/// </summary>
[Serializable]
public class SpriteElement
{
    public string Name;
    public Rect UVs;

    public SpriteElement(string name, Rect uvs)
    {
        Name = name;
        UVs = uvs;
    }
}
