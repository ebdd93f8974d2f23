/*
 * Serializable settings for one text element: font, text, placement, scale, rotation, depth and
 * tint.
 */
using System;
using UnityEngine;

[Serializable]
public class LabelIconPart
{
	public UIFont font;
	public string text;
	public Vector3 Position;
	public Vector2 Scale = Vector2.one;
	public float Rotation;
	public int Depth;
	public Color Tint = Color.white;
}
