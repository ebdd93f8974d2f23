/*
 * Defines a tech tree node that holds ItemTarget and TargetUpgrade, and whose apply and unapply
 * overrides change no state.
 */
using UnityEngine;

public class GrenadePowerUp : TechTreeNode 
{
	public CommonLoader.SpecialItem ItemTarget;
	public int TargetUpgrade = 0;
	
	public GrenadePowerUp()
	{
	}

	public override void ApplyEffect()
	{
	}
	
	public override void UnApplyEffect()
	{
	}
}
