using System.Collections.Generic;

// A group of metadata ids attached to a shop article.
public class BoosterMeta
{
	public int ID;
	public List<int> metadata = new List<int>();
}
