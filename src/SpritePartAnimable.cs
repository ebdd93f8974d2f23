/*
 * Drives one child object of an animated sprite from a time between 0 and 1. Apply reads the
 * part's curves and sprite keys, then writes its local transform, alpha and atlas picture. The
 * first Apply records the part's local position, scale and rotation, and each later Apply works
 * from that record, so curve offsets don't pile up from frame to frame. Restore puts that record
 * back, and does nothing until an Apply has saved it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part (child object) of an animated sprite: its curves move, scale, turn and fade it over the animation,
/// and its sprite keys give the picture it shows along the way.
/// </summary>
[Serializable]
public class SpritePartAnimable
{
    public GameObject Part;
    public SpritePartCurve CurveX;
    public SpritePartCurve CurveY;
    public SpritePartCurve CurveWidth;
    public SpritePartCurve CurveHeight;
    public SpritePartCurve Angle;
    public SpritePartCurve Alpha;
    public List<string> SpriteKeys = new List<string>();

    private bool m_baseSaved;
    private Vector3 m_basePosition;
    private Vector3 m_baseScale;
    private Quaternion m_baseRotation;

    /// <summary>
    /// The value of a curve at the given time (0..1), times the factor; 0 when the part has no such curve.
    /// </summary>
    public float GetCurveEvaluation(float time, SpritePartCurve curve, float factor)
    {
        if (curve == null || curve.Curve == null)
            return 0f;

        return curve.Evaluate(time) * factor;
    }

    internal void Apply(float time)
    {
        if (Part == null)
            return;

        Transform transform = Part.transform;
        if (!m_baseSaved)
        {
            m_basePosition = transform.localPosition;
            m_baseScale = transform.localScale;
            m_baseRotation = transform.localRotation;
            m_baseSaved = true;
        }

        // X and Y curves are added to the saved position, while the width and height curves
        // multiply the saved scale; a missing curve leaves that axis at its base.
        transform.localPosition = m_basePosition + new Vector3(GetCurveEvaluation(time, CurveX, 1f), GetCurveEvaluation(time, CurveY, 1f), 0f);
        transform.localScale = new Vector3(CurveWidth != null && CurveWidth.Curve != null ? m_baseScale.x * CurveWidth.Evaluate(time) : m_baseScale.x,
                                           CurveHeight != null && CurveHeight.Curve != null ? m_baseScale.y * CurveHeight.Evaluate(time) : m_baseScale.y,
                                           m_baseScale.z);
        // The angle curve gives the absolute z rotation, not an offset from the saved rotation;
        // without it, the rotation is left as it is.
        if (Angle != null && Angle.Curve != null)
            transform.localRotation = Quaternion.Euler(0f, 0f, Angle.Evaluate(time));

        exSprite sprite = Part.GetComponent<exSprite>();
        if (sprite == null)
            return;

        if (Alpha != null && Alpha.Curve != null)
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Alpha.Evaluate(time));

        if (SpriteKeys.Count > 0 && sprite.atlas != null)
        {
            // Time is split evenly over the keys: with 4 keys, time 0.5 gives index 2, while time
            // 1 gives 4, which is held to the last key, 3.
            string key = SpriteKeys[Mathf.Min(SpriteKeys.Count - 1, (int)(Mathf.Clamp01(time) * SpriteKeys.Count))];
            int index = sprite.atlas.GetIndexByName(key);
            // A key the atlas lacks leaves the current picture in place.
            if (index != -1)
                sprite.SetSprite(sprite.atlas, index);
        }
    }

    internal void Restore()
    {
        if (Part == null || !m_baseSaved)
            return;

        Part.transform.localPosition = m_basePosition;
        Part.transform.localScale = m_baseScale;
        Part.transform.localRotation = m_baseRotation;
    }
}
