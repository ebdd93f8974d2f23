/*
 * Serializable layout of one sprite of an icon; Scale defaults to one.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteIconPart
{
	public string SpriteName;
	public Vector2 Size;
	public Vector3 Position;
	public Vector2 Scale = Vector2.one;
	public float Rotation;
	public int Depth;
}
