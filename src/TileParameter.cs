using UnityEngine;

// A tile of the colour-war test grid: its axial grid position and the colour owning it.
[System.Serializable]
public class TileParameter
{
	public Vector2 m_Position;
	public Color m_color;
	public GameObject Visual;
}
