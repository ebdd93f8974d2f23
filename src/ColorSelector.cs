using UnityEngine;

// A colour button of the login screen.
public class ColorSelector : MonoBehaviour
{
	public static int SelectedColorIndex = -1;

	public int ColorIndex;

	void OnClick()
	{
		SelectedColorIndex = ColorIndex;
		GameTools.PlayerColor = ColorTool.GetColorFromIndex(ColorIndex);
		PlayerPrefsX.SetColor("PlayerColor", GameTools.PlayerColor);
	}
}
