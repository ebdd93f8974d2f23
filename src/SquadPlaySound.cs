/*
 * Plays the named sound, but skips sounds in the "fight" or "foleys" categories while the owner is
 * off screen. Visibility is recomputed only when the owner is a Squad or a MonoBehaviour, using
 * the squad's center of mass or the transform position; otherwise the last IsOnScreen value is
 * kept. The node returns Success on every path.
 */
using System;
using System.Linq;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadPlaySound")]
public class SquadPlaySound : BehaviorNode
{
	public string SoundName;
	public bool PlayOnlyOnScreen;

	[HideInInspector]
	public bool IsOnScreen;
	
	public override Vector2 EditorSize
	{
		get
		{
			return new Vector2(400,100);
		}
	}

	protected override NodeState UpdateInternal()
	{
		MonoBehaviour monoBehavior = CurrentOwner as MonoBehaviour;
		Squad thisSquad = CurrentOwner as Squad;
		if (thisSquad != null || monoBehavior != null)
		{
			Vector3 visualPos = Vector3.zero;
			if( thisSquad != null )
			{
				visualPos = Camera.main.WorldToViewportPoint(thisSquad.CenterOfMass);
			}
			else
			{
				visualPos = Camera.main.WorldToViewportPoint(monoBehavior.transform.position);
			}

			// Viewport coordinates run from 0 to 1, and the 0.1 margin counts points just past the
			// edges as visible: an x of 1.05 is on screen, while 1.1 is not.
			if (visualPos.x < -0.1f || visualPos.x >= 1.1f || visualPos.y >= 1.1f || visualPos.y < -0.1f)
			{
				IsOnScreen = false;
			}
			else
			{
				IsOnScreen = true;
			}

		}

		var item = AudioController.GetAudioItem( SoundName );
		
		if (IsOnScreen || 
		    (!AudioController.GetCategory("fight").AudioItems.Contains(item) &&
		    !AudioController.GetCategory("foleys").AudioItems.Contains(item)))
		{
			AudioController.Play(SoundName);
		}
		
		if (PlayOnlyOnScreen)
		{
			if (IsOnScreen)
			{
				return NodeState.Success;
			}
			return NodeState.Success;
		}
		
		return NodeState.Success;
	}

	public override void Reset()
	{
	}

	protected override BehaviorNode CopyInternal()
	{
		return new SquadPlaySound {SoundName = SoundName, PlayOnlyOnScreen = PlayOnlyOnScreen};
	}
}
