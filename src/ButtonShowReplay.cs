using UnityEngine;

// Replay button of a debrief line: shows how far the attacker went (AttackerStep, 0 to 3) and when.
public class ButtonShowReplay : MonoBehaviour
{
	public string DateStr;
	public string DateParameter;
	public int AttackerStep;
	public UILabel DateLabel;
	public UISprite StepSprite;

	void OnClick()
	{
		if (DateLabel != null)
		{
			DateLabel.text = DateStr;
			UILabelParameters parameters = DateLabel.GetComponent<UILabelParameters>();
			if (parameters != null && !string.IsNullOrEmpty(DateParameter))
				parameters.Parameters = new System.Collections.Generic.List<string> { DateParameter };
		}
		if (StepSprite != null)
			StepSprite.spriteName = "War_Diary_Step" + AttackerStep;
	}
}
