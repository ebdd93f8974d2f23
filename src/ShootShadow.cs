/*
 * A drifting shadow sprite that ShootManager advances each frame: UpdateInternal moves it by its
 * velocity, recomputes its draw layer, spins it about the up axis and raises its alpha, then
 * returns false once LifeTime falls below zero so the manager removes it.
 */
using UnityEngine;

class ShootShadow
{	
	public						Vector3				    Velocity;
	public                      float                   AlphaSpeed;
	
	public                      GameObject              GameObject;
	public                      Sprite                  Sprite;
	public float				LifeTime;
	public                      float                   Alpha                   = 0.1f;
	public                      float                   Rotation;
	public                      float                   RotationSpeed;
	Vector3						m_startPosition;
	
	public          ShootShadow(Vector3 position)
	{
		this.m_startPosition = position;
	}
	
	public bool UpdateInternal()
	{
		Vector3 pos = this.Sprite.offset + this.Velocity * Time.deltaTime;
		this.Sprite.SetPosition(pos);
		this.Sprite.SetDrawLayer(-(int)((pos.x + pos.z) * 1000 + pos.x - pos.z) + (int)(pos.y * 0));
		
		this.LifeTime -= Time.deltaTime;
		this.Rotation += this.RotationSpeed * Time.deltaTime;
		this.Sprite.SetRotation(Vector3.up, this.Rotation);
		
		// Alpha rises by AlphaSpeed per second from 0.1: with AlphaSpeed 2, after 0.2 seconds it
		// is 0.5.
		this.Alpha += (Time.deltaTime * this.AlphaSpeed);
		this.Sprite.SetColor(new Color(1, 1, 1, this.Alpha));
		
		if (this.LifeTime < 0)
		{
			return false;
		}
		
		return true;
	}
}
