using System;
using System.Collections.Generic;
using UnityEngine;

// The "next" button of a tutorial text box: each click shows the next page of TutoTextPages in LabelToWrite, and
// after the last page runs PauseMethod.
public class PauseButtonValider : MonoBehaviour
{
	public UILabel LabelToWrite;
	public List<string> TutoTextPages = new List<string>();
	public Action PauseMethod;

	void OnClick()
	{
		if (TutoTextPages.Count > 0)
		{
			LabelToWrite.OriginalText = TutoTextPages[0];
			TutoTextPages.RemoveAt(0);
			return;
		}
		if (PauseMethod != null)
			PauseMethod();
	}

	// Ends the tutorial pause of the battle and hides the tutorial's black background.
	public void TutoMicroDisableMethod()
	{
		GameObject black = GameObject.Find("BlackBG");
		if (black != null)
			TweenAlpha.Begin(black, 0.2f, 0);
		ClassicGameplay.Instance.TutoPause = false;
	}
}
