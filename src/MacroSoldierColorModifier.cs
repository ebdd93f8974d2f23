/*
 * On Awake, loads a soldier skin texture and its mask from Resources and applies them, with the
 * two team colours, to the child UITexture's material. When SkinMacroBuilder.Reversed is set, the
 * skin comes from SkinMacroBuilder.SoldierSkin; otherwise it comes from the current player. If
 * either texture is missing, the default Soldiers pair is used instead.
 */
using UnityEngine;

public class MacroSoldierColorModifier : MonoBehaviour 
{
	void Awake()
	{
		UITexture texture = GetComponentInChildren<UITexture>();

		Texture2D skinTexture;
		Texture2D skinTextureMask;

		if(SkinMacroBuilder.Reversed)
		{
			LoadTexturesEnemies(out skinTexture, out skinTextureMask);
		}
		else
		{
			LoadTextures(out skinTexture, out skinTextureMask);	
		}

		// A failed cast or a missing asset leaves null. If either one is null, both are replaced,
		// so the skin and its mask always come from the same pair.
		if(skinTexture == null || skinTextureMask == null )
		{
			skinTexture = Resources.Load<Texture2D>("Soldiers");
			skinTextureMask = Resources.Load<Texture2D>("Mask/Soldiers");
		}

		texture.material.SetColor("_MyColor", GameTools.EnemyColor);
		texture.material.SetColor("_TheirColor", GameTools.PlayerColor);
		texture.material.SetTexture("_MaskTex",skinTextureMask);

		texture.mainTexture = skinTexture;
		// Turning the widget off and on makes it pick up the changed texture and material.
		texture.enabled = false;
		texture.enabled = true;
	}

	private void LoadTextures(out Texture2D texture, out Texture2D textureMask)
	{
		// With no current player, fixed default folders are loaded. Otherwise SoldierSkinName
		// picks the folder: skin X loads Macro/X/Soldiers and Macro/Mask/X/Soldiers.
		if(GameTools.Player == null)
		{
			texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/SoldierSkin_000/Soldiers") as Texture2D;
		}
		else
		{
			texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/"+GameTools.Player.SoldierSkinName+"/Soldiers") as Texture2D;
		}

		if( GameTools.Player == null )
		{
			textureMask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/SoldierSkin_00/Soldiers") as Texture2D;
		}
		else
		{
			textureMask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/"+GameTools.Player.SoldierSkinName+"/Soldiers") as Texture2D;
		}
	}

	private void LoadTexturesEnemies(out Texture2D texture, out Texture2D textureMask)
	{
		// A null or empty SoldierSkin selects the default folders for both texture and mask.
		if(	string.IsNullOrEmpty(SkinMacroBuilder.SoldierSkin))
		{
			texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/SoldierSkin_00/Soldiers") as Texture2D;
		}
		else
		{
			texture = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/"+SkinMacroBuilder.SoldierSkin+"/Soldiers") as Texture2D;
		}
		
		if( string.IsNullOrEmpty(SkinMacroBuilder.SoldierSkin))
		{
			textureMask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/SoldierSkin_000/Soldiers") as Texture2D;
		}
		else
		{
			textureMask = Resources.Load("RuntimeModification/Skins/Soldiers/Macro/Mask/"+SkinMacroBuilder.SoldierSkin+"/Soldiers") as Texture2D;
		}
	}
}
