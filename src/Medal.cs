using System.Collections.Generic;
using UnityEngine;

// A medal dropped in a fight ("NewMedal"); the ones still on screen go when the fight ends.
public class Medal : MonoBehaviour
{
	static readonly List<Medal> s_medals = new List<Medal>();

	void Awake()
	{
		s_medals.Add(this);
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
