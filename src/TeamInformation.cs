/*
 * Holds one team's tuning values for life, pushing, shooting, speed and texture, all serializable.
 * A copy constructor duplicates every field so a unit can change its own copy without changing the
 * source. A second serializable class carries per-difficulty multipliers and a reference name.
 */
using System;

[Serializable]
public class TeamInformation
{
	public int LeaderLife = 30;

	public int Life = 10;

	public string Name = null;

	public float PushAroundDistance = 5f;

	public float PushBackSpeed = 0.4f;

	public float PushBaseForce = 20f;

	public float PushDuration = 0.05f;

	public int ShootAreaDamage = 0;

	public int ShootDamage = 5;
   
	public int ShootProtection = 0;

	public float ShootRange = 15f;

	public float ShootRate = 2f;

	public float SoldierSpeed = 5f;

	public bool StopToFire = false;

	public string TextureOverride = null;
	
	public TeamInformation()
	{
	}

	/// <summary>
	/// Copies field by field. The two strings share references, which is harmless since strings are
	/// immutable, so later edits to this copy never reach teamInfos.
	/// </summary>
	public TeamInformation(TeamInformation teamInfos)
	{
		this.LeaderLife = teamInfos.LeaderLife;
		this.Life = teamInfos.Life;
		this.Name = teamInfos.Name;
		this.PushAroundDistance = teamInfos.PushAroundDistance;
		this.PushBackSpeed = teamInfos.PushBackSpeed;
		this.PushBaseForce = teamInfos.PushBaseForce;
		this.PushDuration = teamInfos.PushDuration;
		this.ShootAreaDamage = teamInfos.ShootAreaDamage;
		this.ShootDamage = teamInfos.ShootDamage;
		this.ShootProtection = teamInfos.ShootProtection;
		this.ShootRange = teamInfos.ShootRange;
		this.ShootRate = teamInfos.ShootRate;
		this.SoldierSpeed = teamInfos.SoldierSpeed;
		this.StopToFire = teamInfos.StopToFire;
		this.TextureOverride = teamInfos.TextureOverride;
	}

	public int AlternativeIndex
	{
		get
		{
            // Returns 0 when TextureOverride has text, and 1 when it is null or empty.
            return string.IsNullOrEmpty(TextureOverride) == false ? 0 : 1;
		}
	}
}

[Serializable]
public class TeamInfosDifficultyModifier
{
	public int DifficultyIndex = 1;

	public float LifeModifier = 1f;

	public float RangeModifier = 1f;
	
	public float DamageModifier = 1f;

    public float ShootRateModifier = 1f;
	
	public string ReferenceName;
}
