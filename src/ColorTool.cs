using UnityEngine;

// The six team colours, in the order the server numbers them (blue, green, yellow, pink, red, purple).
public static class ColorTool
{
	public static readonly Color NeutralColor = new Color(0.6f, 0.6f, 0.6f, 1f);

	static readonly Color[] s_colors = new Color[]
	{
		new Color(0.16f, 0.5f, 1f, 1f),
		new Color(0.35f, 0.85f, 0.2f, 1f),
		new Color(1f, 0.85f, 0.1f, 1f),
		new Color(1f, 0.4f, 0.75f, 1f),
		new Color(0.95f, 0.15f, 0.15f, 1f),
		new Color(0.6f, 0.25f, 0.9f, 1f),
	};

	public static Color GetColorFromIndex(int index)
	{
		if (index < 0)
			return NeutralColor;
		return s_colors[index % s_colors.Length];
	}

	public static int GetColorIndex(Color color)
	{
		for (int i = 0; i < s_colors.Length; ++i)
		{
			Color c = s_colors[i];
			if (Mathf.Abs(c.r - color.r) < 0.01f && Mathf.Abs(c.g - color.g) < 0.01f && Mathf.Abs(c.b - color.b) < 0.01f)
				return i;
		}
		return -1;
	}

	// Training fights are played in the player's own colour.
	public static Color GetColorForTraining(int colorIndex)
	{
		return GetColorFromIndex(colorIndex);
	}

	// Back on the creation map the player gets his colour again (a fight may have changed it).
	public static void SetColorForCreationMap()
	{
		if (GameTools.Player != null)
			GameTools.PlayerColor = GetColorFromIndex(GameTools.Player.ColorID);
	}
}
