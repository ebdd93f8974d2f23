/*
 * Sprites are kept in insertion order. UpdatePositions recomputes each sprite's corners, and
 * UpdateBounds does the same while growing an axis-aligned box over every corner.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprites drawn in one go: they are kept with their corners and the bounds that hold them.
/// </summary>
public class SpriteBatch
{
    private readonly List<Sprite> m_sprites = new List<Sprite>();
    private Vector3 m_boundsMin;
    private Vector3 m_boundsMax;

    public int Layer;

    public void AddSprite(Sprite sprite)
    {
        m_sprites.Add(sprite);
    }

    public void RemoveSprite(Sprite sprite)
    {
        m_sprites.Remove(sprite);
    }

    public void UpdatePositions()
    {
        foreach (Sprite sprite in m_sprites)
            sprite.UpdateCorners();
    }

    public void UpdateBounds()
    {
        // Bounds start inverted so the first corner sets both ends; with no sprites they stay
        // inverted.
        m_boundsMin = Vector3.one * float.MaxValue;
        m_boundsMax = Vector3.one * float.MinValue;
        foreach (Sprite sprite in m_sprites)
        {
            sprite.UpdateCorners();
            foreach (Vector3 corner in sprite.Corners)
            {
                m_boundsMin = Vector3.Min(m_boundsMin, corner);
                m_boundsMax = Vector3.Max(m_boundsMax, corner);
            }
        }
    }
}
