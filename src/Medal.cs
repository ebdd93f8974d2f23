using System.Collections.Generic;
using UnityEngine;

// A medal dropped in a fight ("NewMedal"): taken by a tap (InputsGameplay's ClickMedal, as MedalFakeArea turns its
// collider off), it counts one into the fight's medals; the ones still on screen go when the fight ends.
public class Medal : MonoBehaviour
{
	static readonly List<Medal> s_medals = new List<Medal>();

	void Awake()
	{
		s_medals.Add(this);
	}

	void ClickMedal()
	{
		ScoringLevel.LocalMedalCount++;
	}

	void OnDestroy()
	{
		s_medals.Remove(this);
	}

	public static void DestroyMedals()
	{
		foreach (Medal medal in s_medals.ToArray())
		{
			if (medal != null)
				Destroy(medal.gameObject);
		}
		s_medals.Clear();
	}
}
