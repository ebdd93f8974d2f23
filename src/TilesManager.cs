using System.Collections.Generic;
using UnityEngine;

// The grid of tiles of the colour-war tester.
public class TilesManager : MonoBehaviour
{
	public List<TileParameter> m_tiles = new List<TileParameter>();
	public List<TileParameter> m_selectedTile = new List<TileParameter>();

	public TileParameter GetTileOnGrid(Vector2 position)
	{
		return m_tiles.Find(t => t.m_Position == position);
	}

	// Shows each tile in its colour.
	public void Refresh()
	{
		foreach (TileParameter tile in m_tiles)
		{
			if (tile.Visual != null && tile.Visual.renderer != null)
				tile.Visual.renderer.material.color = tile.m_color;
		}
	}
}
