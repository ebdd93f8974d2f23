using System.Collections.Generic;

// One area of a saved map: its difficulty and the item id of each tile (0 for an empty tile, item index + 1 otherwise).
public class AreaDescription
{
	public int AreaID;
	public int Difficulty;
	public List<int> Items = new List<int>();
}
