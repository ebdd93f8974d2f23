/*
 * AddSprite builds a sprite, takes its UVs from the element found by name and adds it to
 * SpriteBatch. The batch is not serialized and starts empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A batch of sprites with its atlas: the named elements its sprites take their UVs from.
/// </summary>
[Serializable]
public class SpriteBatchInfos
{
    public string Name;
    public exAtlas Atlas;
    public List<SpriteElement> Elements = new List<SpriteElement>();

    [NonSerialized]
    public SpriteBatch SpriteBatch = new SpriteBatch();

    public int GetIndexByName(string name)
    {
        return Elements.FindIndex(element => element.Name == name);
    }

    public SpriteElement GetElement(string name)
    {
        int index = GetIndexByName(name);
        // FindIndex gives −1 when no element has the name, and then the result is null.
        return index == -1 ? null : Elements[index];
    }

    public Sprite AddSprite(float width, float height, string elementName, Vector3 position)
    {
        Sprite sprite = new Sprite(width, height, position);
        SpriteElement element = GetElement(elementName);
        // An unknown element name still adds the sprite, with default UVs and no element.
        if (element != null)
            sprite.SetUV(element, element.UVs);
        SpriteBatch.AddSprite(sprite);
        return sprite;
    }
}
