/*
 * Life and damage grow linearly with player level, starting from the base values at level 1.
 */
using UnityEngine;

// Soldier strength by player level.
public static class PlayerProgression
{
	public const int BaseLife = 100;
	public const int LifePerLevel = 10;
	public const int BaseDamage = 10;
	public const int DamagePerLevel = 1;

	public static int GetLife(int level)
	{
		// Levels below 1 count as 1, so level 5 gives 100 + 10 × 4 = 140.
		return BaseLife + LifePerLevel * (Mathf.Max(1, level) - 1);
	}

	public static int GetDamage(int level)
	{
		return BaseDamage + DamagePerLevel * (Mathf.Max(1, level) - 1);
	}
}
