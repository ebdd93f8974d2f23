using UnityEngine;

// A defence item placed on a map tile (child of its TileMacro).
public class TileItem : MonoBehaviour
{
	public ItemInfos ItemInfos;

	public virtual void SetDepth()
	{
	}
}
