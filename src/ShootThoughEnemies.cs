/*
 * Defines a tech tree node that holds ItemTarget and TargetUpgrade, and whose apply and unapply
 * overrides change no state.
 */
using UnityEngine;

public class ShootThoughEnemies : TechTreeNode 
{
	public CommonLoader.SpecialItem ItemTarget;
	public int TargetUpgrade = 0;
	
	public ShootThoughEnemies()
	{
	}

	public override void ApplyEffect()
	{
	}
	
	public override void UnApplyEffect()
	{
	}
}
