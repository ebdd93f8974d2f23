using UnityEngine;

// Marks a shot or a trap with the map tile of the defence item it comes from, for the game history.
public class MacroItemInformation : MonoBehaviour
{
	public int MacroTileIndex = -1;
}
