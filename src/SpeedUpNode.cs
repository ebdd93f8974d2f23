/*
 * Copies SpeedUpPrecent into the global TurtleSpeedupPercent when the node is applied, and resets
 * it to 0 when it is unapplied.
 */
using UnityEngine;

public class SpeedUpNode : TechTreeNode 
{
	public int SpeedUpPrecent;
	
	public SpeedUpNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.TurtleSpeedupPercent = SpeedUpPrecent;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.TurtleSpeedupPercent = 0;
	}	
}
