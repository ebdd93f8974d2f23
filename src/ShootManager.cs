/*
 * Keeps four lists of live projectiles and projectile shadows, creates their sprites in shared
 * sprite batches, and steps them each frame until they expire. Initialize must run first: it
 * publishes the instance through the static Instance field and fetches the three batches that
 * every Add method and Update draw from. Plain shots are moved and timed here directly, while
 * explosive, special and shadow entries advance themselves through UpdateInternal and are dropped,
 * sprite first, when it returns false. Destroy clears the static instance and the batch references
 * but leaves the lists as they are.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;


internal class ShootManager
{
	/// <summary>
	/// Set by Initialize and cleared by Destroy, so it is null before the first call and after the
	/// second.
	/// </summary>
	public static ShootManager   Instance;
	List<Shoot>                  m_shoots                = new List<Shoot>();
	List<ShootExplosive>         m_explosiveShoots       = new List<ShootExplosive>();
	List<ShootSpecial>           m_shootSpecials         = new List<ShootSpecial>();
	List<ShootShadow>            m_shootShadow           = new List<ShootShadow>();
	/// <summary>
	/// Shared by plain and explosive shots.
	/// </summary>
	private SpriteBatchInfos     m_spriteBatchInfos;
	private SpriteBatchInfos     m_spriteBatchInfosSpecial;
	private SpriteBatchInfos     m_spriteBatchInfosShadows;
	
	public              ShootManager()
	{
		
	}
	
	public void         Initialize()
	{
		ShootManager.Instance = this;
		
		this.m_spriteBatchInfos = SpriteManager.Instance.CreateSpriteBatch("Shoot");
		// Special shots draw into the existing Soldiers batch instead of a batch of their own.
		this.m_spriteBatchInfosSpecial = SpriteManager.Instance.GetSpriteBatchInfos("Soldiers");
		this.m_spriteBatchInfosShadows = SpriteManager.Instance.CreateSpriteBatch("Shadows");
	}
	
	public void         Destroy()
	{
		ShootManager.Instance = null;
		
		m_spriteBatchInfos = null;
		m_spriteBatchInfosSpecial = null;
		m_spriteBatchInfosShadows = null;
	}
	
	public void Update()
	{
		// Each list is walked backward so RemoveAt on the current index never shifts an entry that
		// is still to be visited.
		for (int i = this.m_shoots.Count - 1; i >= 0; --i)
		{
			Shoot shoot = this.m_shoots[i];
			// Plain shots move by velocity scaled by frame time; once LifeTime drops below zero
			// they deal damage, lose their sprite and leave the list.
			shoot.Sprite.SetPosition(shoot.Sprite.offset + shoot.Velocity * Time.deltaTime);
			shoot.LifeTime -= Time.deltaTime;
			if (shoot.LifeTime < 0)
			{
				shoot.DoDamage();
				m_spriteBatchInfos.SpriteBatch.RemoveSprite(shoot.Sprite);
				this.m_shoots.RemoveAt(i);
			}
		}
		
		for (int i = this.m_explosiveShoots.Count - 1; i >= 0; --i)
		{
			ShootExplosive shootExplosive = this.m_explosiveShoots[i];
			if (shootExplosive.UpdateInternal() == false)
			{
				this.m_spriteBatchInfos.SpriteBatch.RemoveSprite(shootExplosive.Sprite);
				this.m_explosiveShoots.RemoveAt(i);
			}
		}
		
		for (int i = this.m_shootSpecials.Count - 1; i >= 0; --i)
		{
			ShootSpecial shootExplosive = this.m_shootSpecials[i];
			if (shootExplosive.UpdateInternal() == false)
			{
				// Special shots come out of the Soldiers batch, where AddSpecialShoot and
				// AddSpecialShootStatic put their sprites.
				this.m_spriteBatchInfosSpecial.SpriteBatch.RemoveSprite(shootExplosive.Sprite);
				this.m_shootSpecials.RemoveAt(i);
			}
		}
		
		for (int i = this.m_shootShadow.Count - 1; i >= 0; --i)
		{
			ShootShadow shootExplosive = this.m_shootShadow[i];
			if (shootExplosive.UpdateInternal() == false)
			{
				this.m_spriteBatchInfosShadows.SpriteBatch.RemoveSprite(shootExplosive.Sprite);
				this.m_shootShadow.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// Registers a plain shot and plays the shot sound. direction is not normalized here, so its
	/// length scales the velocity together with speed.
	/// </summary>
	public void AddShoot(Vector3 position, int team, Unit target, int shootDamage, int shootAreaDamage, float distance, Vector3 direction, float speed, int emitterIndex, float size = 1, string overrideName = "")
	{
		AudioController.Play("Fight_Ply_Shoot_Rnd");
		
		Shoot shoot = new Shoot(position);
		shoot.Velocity = direction * speed;
		// Flight time covers distance minus one at the given speed: distance 11 at speed 5 gives
		// (11 - 1) / 5 = 2 seconds before Update applies the damage.
		shoot.LifeTime = (distance - 1) / speed;
		shoot.Target = target;
		shoot.Damage = shootDamage;
		shoot.AreaDamage = shootAreaDamage;
		shoot.EmitterItemIndex = emitterIndex;
		
		this.m_shoots.Add(shoot);
		
		// Player-team shots are yellow and all others red; a non-empty overrideName replaces
		// either choice.
		string textureName = "shootYellow";
		if (team != (int)TeamInformations.TeamPlayer)
			textureName = "shootRed";
		if (string.IsNullOrEmpty(overrideName) == false)
			textureName = overrideName;
		
		shoot.Sprite = m_spriteBatchInfos.AddSprite(size, size, textureName, position);
		// Bounds are recomputed after every added sprite.
		m_spriteBatchInfos.SpriteBatch.UpdateBounds();
	}
	
	/// <summary>
	/// Builds an explosive shot with the same lifetime formula as AddShoot, also storing
	/// destination, distance and speed, and returns it for further setup. Destination is position
	/// plus direction times distance, so it lies exactly distance away only for a unit-length
	/// direction.
	/// </summary>
	public ShootExplosive   AddExplosiveShoot(Vector3 position, int team, float areaDamage, int shootDamage, int shootAreaDamage, float distance, Vector3 direction, float speed, int emitterIndex, float size = 1, string overrideName = "", bool disappear = true)
	{
		ShootExplosive shoot = new ShootExplosive(position, areaDamage, (distance - 1) / speed);
		shoot.Velocity = direction * speed;
		shoot.Speed = speed;
		shoot.Destination = position + direction * distance;
		shoot.Distance = distance;
		shoot.Damage = shootDamage;
		shoot.AreaDamage = shootAreaDamage;
		shoot.EmitterItemIndex = emitterIndex;
		shoot.Disappear = disappear;
		
		this.m_explosiveShoots.Add(shoot);
		
		string textureName = "shootYellow";
		if (team != (int)TeamInformations.TeamPlayer)
			textureName = "shootRed";
		if (string.IsNullOrEmpty(overrideName) == false)
			textureName = overrideName;
		
		shoot.Sprite = m_spriteBatchInfos.AddSprite(size, size, textureName, position);
		m_spriteBatchInfos.SpriteBatch.UpdateBounds();
		
		return shoot;
	}
	
	public ShootSpecial     AddSpecialShoot(Vector3 position, string textureName, Unit target, int shootDamage, int shootAreaDamage, float distance, Vector3 direction, float speed, int emitterIndex, float size = 1, float areaDamage = 2, bool killUnits = false, string overrideName = "")
	{
		// Unlike AddShoot, the direction is normalized, so speed alone sets the velocity
		// magnitude.
		direction.Normalize();
		
		ShootSpecial shoot = new ShootSpecial(position, areaDamage);
		shoot.Velocity = direction * speed;
		shoot.LifeTime = (distance - 1) / speed;
		shoot.Target = target;
		shoot.Damage = shootDamage;
		shoot.AreaDamage = shootAreaDamage;
		shoot.EmitterItemIndex = emitterIndex;
		// Spin of 5000 per second, starting from a random angle; the integer overload of
		// Random.Range gives 0 to 359.
		shoot.RotationSpeed = 1000 * 5;
		shoot.Rotation = Random.Range(0, 360);
		shoot.KillUnits = killUnits;
		
		this.m_shootSpecials.Add(shoot);
		
		shoot.Sprite = m_spriteBatchInfosSpecial.AddSprite(size, size, textureName, position);
		shoot.Sprite.Anchor = Sprite.EnumAnchor.Center;
		shoot.Sprite.SetRotation(shoot.Rotation);
		shoot.Sprite.SetPosition(position);
		// The draw layer falls as x + z grows, with x - z breaking ties: at (1, 0, 2) it is -(3000
		// + 1 - 2) = -2999. Height does not change the layer.
		shoot.Sprite.SetDrawLayer(-(int)((position.x + position.z) * 1000 + position.x - position.z) + (int)(position.y * 0));
		// Special shots are tinted black; UpdateInternal reapplies the tint on every moving frame.
		shoot.Sprite.SetColor(Color.black);
		
		return shoot;
	}
	
	/// <summary>
	/// Takes a lifetime instead of distance and direction and assigns no velocity; rotationSpeed
	/// scales the base spin of 5000 per second.
	/// </summary>
	public ShootSpecial     AddSpecialShootStatic(Vector3 position, string textureName, Unit target, int shootDamage, int shootAreaDamage, float lifeTime, float speed, float rotationSpeed, int emitterIndex, float size = 1, float areaDamage = 2, bool killUnits = false, string overrideName = "")
	{		
		ShootSpecial shoot = new ShootSpecial(position, areaDamage);
		shoot.LifeTime = lifeTime;
		shoot.Target = target;
		shoot.Damage = shootDamage;
		shoot.AreaDamage = shootAreaDamage;
		shoot.EmitterItemIndex = emitterIndex;
		shoot.RotationSpeed = 1000 * 5 * rotationSpeed;
		shoot.Rotation = Random.Range(0, 360);
		shoot.KillUnits = killUnits;
		
		this.m_shootSpecials.Add(shoot);
		
		shoot.Sprite = m_spriteBatchInfosSpecial.AddSprite(size, size, textureName, position);
		shoot.Sprite.Anchor = Sprite.EnumAnchor.Center;
		shoot.Sprite.SetRotation(shoot.Rotation);
		shoot.Sprite.SetPosition(position);
		shoot.Sprite.SetDrawLayer(-(int)((position.x + position.z) * 1000 + position.x - position.z) + (int)(position.y * 0));
		shoot.Sprite.SetColor(Color.black);
		
		return shoot;
	}
	
	/// <summary>
	/// Adds a fading, spinning shadow sprite that travels like a shot but carries no damage.
	/// </summary>
	public void AddShadow(Vector3 position, float distance, Vector3 direction, float speed, float alphaSpeed = 2, float alphaStart = 0.1f, float size = 3)
	{
		direction.Normalize();
		
		ShootShadow shoot = new ShootShadow(position);
		shoot.Velocity = direction * speed;
		shoot.LifeTime = (distance - 1) / speed;
		shoot.RotationSpeed = 1000 * 5;
		shoot.Rotation = Random.Range(0, 360);
		shoot.AlphaSpeed = alphaSpeed;
		
		shoot.Sprite = m_spriteBatchInfosShadows.AddSprite(size, size, "Shoot_0006_0001", position);
		// alphaStart sets the initial alpha of the sprite tint.
		shoot.Sprite.SetColor(new Color(1, 1, 1, alphaStart));
		shoot.Sprite.Anchor = Sprite.EnumAnchor.Center;
		shoot.Sprite.SetRotation(shoot.Rotation);
		shoot.Sprite.SetPosition(position);
		shoot.Sprite.SetDrawLayer(-(int)((position.x + position.z) * 1000 + position.x - position.z) + (int)(position.y * 0));
		
		this.m_shootShadow.Add(shoot);
	}
	
	/// <summary>
	/// Coroutine that lets each explosive shot re-check its path against origin, spread over
	/// frames. The bound i &lt; Count is re-tested because Update may remove shots while the
	/// coroutine waits; the pause follows indices divisible by 3, so with 7 shots it yields after
	/// 6, 3 and 0.
	/// </summary>
	public IEnumerator CheckExplosiveShootPath(Vector3 origin)
	{
		for (int i = this.m_explosiveShoots.Count - 1; (i >= 0 && i < this.m_explosiveShoots.Count); --i)
		{
			ShootExplosive shoot = this.m_explosiveShoots[i];
			shoot.CheckPathLifeTime(origin);

			if (i % 3 == 0)
				yield return new WaitForEndOfFrame();
		}
	}
}
