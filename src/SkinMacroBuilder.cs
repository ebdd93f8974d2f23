using UnityEngine;

// Puts the soldier skin on the macro (map) soldiers. SoldierSkin is the enemy's skin; Reversed shows the map from the enemy's side.
public class SkinMacroBuilder : MonoBehaviour
{
	public static bool Reversed = false;
	public static string SoldierSkin;

	public UITexture Target;

	// Loads the skin texture of this name ("SoldierSkin_xxx") onto the macro soldiers.
	public void ChangeSkin(string skinName)
	{
		Texture2D texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/" + skinName + "/Soldiers") as Texture2D;
		if (texture == null)
			return;
		UITexture target = Target != null ? Target : GetComponentInChildren<UITexture>();
		if (target != null)
			target.mainTexture = texture;
	}
}
