/*
 * Publishes two paired globals on apply: the soldier emergency threshold and the support boost
 * given in that case. Unapplying sets both to 0 together, so neither is left set without the
 * other.
 */
using UnityEngine;

public class EmergencySupportBoostNode : TechTreeNode
{
	public int SoldierErmergencyTreshold;
	public int SupportBoostOnEmergency;
	
	public EmergencySupportBoostNode()
	{
	}
	
	public override void ApplyEffect()
	{
		GlobalsVariables.SoldierEmergencyTreshold =  SoldierErmergencyTreshold;
		GlobalsVariables.SupportBoostOnEmergency = SupportBoostOnEmergency;
	}
	
	public override void UnApplyEffect()
	{
		GlobalsVariables.SoldierEmergencyTreshold =  0;
		GlobalsVariables.SupportBoostOnEmergency = 0;
	}
}
