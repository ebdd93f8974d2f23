/*
 * Smoke puff that follows a transform: each UpdateInternal shifts its sprite by how far the
 * transform moved since the previous call, times Speed, and, when built with an animation, drives
 * size, angle and alpha from the curves of that animation's first part over the life fraction. It
 * returns false when the lifetime runs out or the transform is gone. Dissipate and
 * SmoothedDissipate shorten the remaining life, and CheckHelicopterTrigger tests the transform's
 * distance to a point.
 */
using UnityEngine;

class Smoke
{
	public						Vector3				    Velocity;
	public						Vector3					Destination;
	public						float					Distance;
	public						float					Speed;
	public                      Sprite                  Sprite;
	public                      float                   Size;
	float                                               m_totalLifeTime;
	Transform                                           m_transform;
	SpritePartAnimable                                  m_animation;
	float                                               m_lifeTime;
	Vector3                                             m_currentPosition;
	Color                                               m_currentColor;
	SpriteAnimable                                      m_spriteAnimable;
	
	/// <summary>
	/// Sprite and Size are not set here and must be assigned before the first update.
	/// </summary>
	public          Smoke(Transform transform, float lifeTime, SpriteAnimable anim, float speed = 1)
	{
		this.m_transform = transform;
		this.m_spriteAnimable = anim;
		if (anim != null)
		{
			this.m_animation = anim.Animations[0].AnimableParts[0];
		}
		m_currentPosition = transform.position;
		this.m_lifeTime = lifeTime;
		this.m_totalLifeTime = lifeTime;
		this.Speed = speed;
		this.m_currentColor = Color.white;
	}
	
	public bool UpdateInternal()
	{
		// A destroyed transform compares equal to null in Unity, so the smoke ends with it.
		if (this.m_transform == null)
		{
			this.m_lifeTime = 0;
			return false;
		}
		
		// The life fraction runs from 0 at creation toward 1 at expiry: total 4 with 1 second left
		// gives 0.75.
		float lifePercent = 1 - this.m_lifeTime / this.m_totalLifeTime;
		
		if (this.m_animation != null)
		{
			// Each curve value is multiplied by its amplitude, plus an offset for width and
			// height, and both sizes are further scaled by Size.
			float scaleX = this.m_animation.CurveWidth.Curve.Evaluate(lifePercent) * this.m_animation.CurveWidth.Amplitude + this.m_animation.CurveWidth.Offset;
			float scaleY = this.m_animation.CurveHeight.Curve.Evaluate(lifePercent) * this.m_animation.CurveHeight.Amplitude + this.m_animation.CurveHeight.Offset;
			this.Sprite.SetSizeXY(scaleX * this.Size, scaleY * this.Size);
			this.Sprite.SetRotation(this.m_animation.Angle.Curve.Evaluate(lifePercent) * this.m_animation.Angle.Amplitude);
			this.m_currentColor.a = this.m_animation.Alpha.Curve.Evaluate(lifePercent) * this.m_animation.Alpha.Amplitude;
			this.Sprite.SetColor(this.m_currentColor);
		}
		
		this.Sprite.SetPosition(this.Sprite.offset + (this.m_transform.position - this.m_currentPosition) * this.Speed);
		
		this.m_lifeTime -= Time.deltaTime;
		
		// Stored after the move so the next call applies only new movement.
		m_currentPosition = m_transform.position;
		
		if (this.m_lifeTime < 0)
		{
			return false;
		}
		
		return true;
	}
	
	public bool CheckHelicopterTrigger(Vector3 position, float range, float sqrtRange)
	{
		Vector3 middle = this.Sprite.middle;
		
		Debug.DrawRay(middle, position - this.m_transform.position, Color.green);
		Debug.DrawRay(middle, (position - this.m_transform.position).normalized * sqrtRange, Color.red);
		
		// range is compared with a squared distance, so it has to be passed squared; sqrtRange
		// only sets the length of the debug rays.
		if (GenericTool.GetDistanceWithoutYSq(this.m_transform.position, position) < range)
		{
			Debug.DrawRay(this.m_transform.position, (position - this.m_transform.position).normalized * sqrtRange, Color.red);
			
			return true;
		}
		
		return false;
	}
	
	public void Dissipate()
	{
		this.m_lifeTime = 0.1f;
	}
	
	public void SmoothedDissipate()
	{
		// Jumps the life fraction to 0.8 so the curves play only their last fifth: a total of 5
		// leaves 1 second.
		this.m_lifeTime = 0.2f * this.m_totalLifeTime;
	}
	
	public float   GetLifeTimePercent()
	{
		return (this.m_totalLifeTime - this.m_lifeTime) / this.m_totalLifeTime;
	}
}
