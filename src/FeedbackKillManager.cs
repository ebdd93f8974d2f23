/*
 * Spawns a mark for each kill and moves it straight toward the reserve gauge over FlightDuration
 * seconds. Initialize must run first so marks can appear, and Update must be called every frame to
 * move and remove them.
 */
using System.Collections.Generic;
using UnityEngine;

// The marks that fly from each kill to the reserve gauge of the battle UI.
public class FeedbackKillManager
{
	const float FlightDuration = 0.6f;

	class Feedback
	{
		public GameObject Mark;
		public Vector3 From;
		public float Timer;
	}

	readonly List<Feedback> m_feedbacks = new List<Feedback>();
	GameObject m_prefab;
	Transform m_target;
	GameObject m_parent;

	public void Initialize()
	{
		m_prefab = Resources.Load("Feedbacks/KillFeedback") as GameObject;
		GameObject reserve = GameObject.Find("Reserve2");
		// Without the prefab or this "Reserve2" object, AddFeedbackScreenPosition creates nothing.
		m_target = reserve != null ? reserve.transform : null;
		m_parent = GameObject.Find("MedalsParent");
	}

	public void AddFeedback(Vector3 worldPosition)
	{
		AddFeedbackScreenPosition(GameplayHelper.WorldToUIPosition(worldPosition));
	}

	// A mark from this position of the UI camera.
	public void AddFeedbackScreenPosition(Vector3 position)
	{
		if (m_prefab == null || m_target == null)
			return;
		GameObject mark = (GameObject)Object.Instantiate(m_prefab, position, Quaternion.identity);
		if (m_parent != null)
			mark.SetParentNGUI(m_parent);
		mark.transform.position = position;
		m_feedbacks.Add(new Feedback() { Mark = mark, From = position });
	}

	public void Update()
	{
		// Walks backwards so RemoveAt does not skip the next entry.
		for (int i = m_feedbacks.Count - 1; i >= 0; i--)
		{
			Feedback feedback = m_feedbacks[i];
			feedback.Timer += Time.deltaTime;
			// A mark destroyed elsewhere, or a lost target, ends the flight early.
			if (feedback.Mark == null || m_target == null || feedback.Timer >= FlightDuration)
			{
				if (feedback.Mark != null)
					Object.Destroy(feedback.Mark);
				m_feedbacks.RemoveAt(i);
				continue;
			}
			// For example, at Timer 0.3 the mark is halfway, since 0.3 / 0.6 = 0.5. The target's
			// position is read each frame, so a moving gauge is followed.
			feedback.Mark.transform.position = Vector3.Lerp(feedback.From, m_target.position, feedback.Timer / FlightDuration);
		}
	}
}
