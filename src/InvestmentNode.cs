/*
 * Sets the global Pillaging flag on apply and clears it on unapply.
 */
using UnityEngine;

public class InvestmentNode : TechTreeNode
{
	public const int LevelPillaging = 9;

	public InvestmentNode()
	{
	}

	public override void ApplyEffect()
	{
		// Applying while the player is at tutorial step 15 moves them to step 16; at any other
		// step the tutorial is left as it is.
		if ( GameTools.Player.TutorialStep == 15 )
		{
			GameTools.Player.TutorialStep = 16;
		}
		GlobalsVariables.Pillaging = true;
	}

	public override void UnApplyEffect()
	{
		GlobalsVariables.Pillaging = false;
	}
}
