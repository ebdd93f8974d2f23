using System.Collections.Generic;
using UnityEngine;

public abstract class TechTreeNode : MonoBehaviour
{
	public int LevelRequired;
	public List<SpriteIconPart> IconSprites = new List<SpriteIconPart>();
	public List<LabelIconPart> IconLabel = new List<LabelIconPart>();

	/// <summary>
	/// A node must implement the method to apply the effect
	/// </summary>
	public abstract void ApplyEffect();

	public virtual void UnApplyEffect()
	{
	}

	/// <summary>
	/// Called once, when the player unlocks the node
	/// </summary>
	public virtual void UnlockFirstTime()
	{
	}
}
