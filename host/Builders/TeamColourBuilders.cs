using System.Collections.Generic;
using UnityEngine;
using static TactileWarsHost.Builders.AroundBuilders;

namespace TactileWarsHost.Builders
{
	// The team-colour texture modifier of the title screen (which AroundBuilders makes), the materials it colours
	// and the macro soldiers' skin textures (plain colours) that it draws.
	public static class TeamColourBuilders
	{
		public static void Register()
		{
			// The lambda takes the loop's own copy of each skin, so each asset draws its own
			// colour: white, red or blue.
			foreach (var skin in new (string name, Color color)[] { ("SoldierSkin_000", Color.white), ("SoldierSkin_001", Color.red), ("SoldierSkin_002", Color.blue) })
				Engine.RegisterAsset("Resources/RuntimeModification/Skins/Soldiers/Macro/" + skin.name + "/MacroSoldiers", () => Plain("MacroSoldiers", skin.color));
			// The grey base that the macro soldiers' modification names as its first layer. The
			// player's skin is drawn over it.
			Engine.RegisterAsset("Resources/RuntimeModification/Macro/MacroSoldiers", () => Plain("MacroSoldiers", Color.gray));
			// One material per modification below. Each is created from the "Units" shader when
			// its asset is first loaded.
			foreach (string material in new[] { "PlayerUnits", "EnemyUnits", "MacroSoldiers" })
				Engine.RegisterAsset("Resources/Materials/" + material, () => new Material(Shader.Find("Units")));
		}

		static Texture2D Plain(string name, Color color)
		{
			// A 4 x 4 texture is enough for a plain colour, since every pixel is set to the same
			// value.
			Texture2D texture = new Texture2D(4, 4);
			texture.name = name;
			for (int y = 0; y < 4; y++)
				for (int x = 0; x < 4; x++)
					texture.SetPixel(x, y, color);
			return texture;
		}

		// The team colours (inspector data of the title screen's TexturesModifier): the player's and the enemy's unit
		// colours, and the macro soldiers' texture with the player's skin drawn over it.
		internal static void TeamColours(TexturesModifier modifier)
		{
			modifier.RenderToTextureMaterial = new Material(Shader.Find("RenderToTexture"));
			modifier.Modifications = new List<TextureModification>
			{
				new TextureModification { MaterialPath = "Materials/PlayerUnits.mat", ShaderColor = true, Addons = new List<TextureModificationAddon>() },
				new TextureModification { MaterialPath = "Materials/EnemyUnits.mat", ShaderColor = true, Enemy = true, Addons = new List<TextureModificationAddon>() },
				new TextureModification { MaterialPath = "Materials/MacroSoldiers.mat", Layer1Path = "RuntimeModification/Macro/MacroSoldiers.png", MaskPath = "Mask/MacroSoldiers.png", Skin = SkinType.Macro, Addons = new List<TextureModificationAddon>() },
			};
			// This must come after the material is set above, so that the child builder shares
			// that very material instance.
			Child<SkinMacroBuilder>(modifier.gameObject, "SkinMacroBuilder").RenderToTextureMaterial = modifier.RenderToTextureMaterial;
		}
	}
}
