using UnityEngine;

// Puts the soldier skin on the macro (map) soldiers. SoldierSkin is the enemy's skin; Reversed shows the map from the enemy's side.
public class SkinMacroBuilder : MonoBehaviour
{
	public static bool Reversed = false;
	public static string SoldierSkin;

	public Material RenderToTextureMaterial;

	// Draws the skin's version of this macro texture ("RuntimeModification/Skins/Soldiers/Macro/<skin>/<texture>") over the texture
	// being built: the enemy's skin when reversed, else the player's (the one last saved before he is loaded).
	public void ChangeSkin(string textureName)
	{
		string skin = Reversed ? SoldierSkin : (GameTools.Player != null ? GameTools.Player.SoldierSkinName : PlayerPrefs.GetString("SoldierSkin"));
		if (string.IsNullOrEmpty(skin))
			return;
		Texture2D texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/" + skin + "/" + textureName) as Texture2D;
		if (texture == null)
			return;
		Texture2D mask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/" + skin + "/" + textureName) as Texture2D;
		if (RenderToTextureMaterial != null)
		{
			RenderToTextureMaterial.SetTexture("_MainTex", texture);
			RenderToTextureMaterial.SetTexture("_MaskTex", mask);
		}
		Graphics.DrawTexture(new Rect(0, 0, texture.width, texture.height), texture, 0, 0, 0, 0, RenderToTextureMaterial);
		Resources.UnloadAsset(texture);
		Resources.UnloadAsset(mask);
	}
}
