/*
 * Recolors materials at scene start with the player and enemy colors. Start sets default addon
 * properties, builds a 1x1 green texture and runs the ModifyTextures coroutine unless
 * DisableModification is set. For each enabled TextureModification the coroutine either sets the
 * material's color directly or renders Layer1 through RenderToTextureMaterial with its mask into a
 * new RenderTexture. That pass can also add skins from SkinTextureBuilder or SkinMacroBuilder and
 * addon textures, and the result becomes the material's main texture. The static IsDone flag
 * reports completion, and static dictionaries supply values for {property} placeholders in addon
 * texture names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TexturesModifier : MonoBehaviour
{
    /// <summary>
    /// False from Awake until ModifyTextures ends, and set back to false in OnDestroy; it becomes
    /// true immediately when DisableModification is set.
    /// </summary>
    public static bool IsDone;

    public bool DisableModification;
    public bool DisableSkin;

    public Shader SkinShader;

	/// <summary>
	/// Processed in list order, once by the optional unload pre-pass, once for drawing and once for
	/// the final cleanup.
	/// </summary>
	public List<TextureModification> Modifications; 

    [NonSerialized]
    [HideInInspector]
    public bool EnableTutoColor = true; 

    /// Used to draw ingame TextureModification.Layer1 with TextureModification.Mask
    public Material RenderToTextureMaterial;
	
	/// <summary>
	/// Assigned as the mask of any entry that has none before it is drawn.
	/// </summary>
	public Texture2D GreenTex;

    public bool WriteTexturesOnDisc;
    // For test
    public bool Disable;

	// This option tells whether we must unload the textures or not
	public bool UnloadTexAtStart;

	/// <summary>
	/// Overwritten from this object's children at the start of ModifyTextures, so an inspector
	/// value is replaced.
	/// </summary>
	public SkinTextureBuilder SkinBuilder;
	
	/// <summary>
	/// Set by Awake to the latest instance and cleared in OnDestroy unless Disable is set.
	/// </summary>
	public static TexturesModifier Instance = null;

    /// <summary>
    /// Created on first Set; static, so values outlive any single instance and are read when
    /// resolving {property} in addon texture names.
    /// </summary>
    private static Dictionary<string, string> s_addonProperties;
    /// <summary>
    /// Same insert-or-overwrite store as the addon properties, kept separately and read only
    /// through GetSkinProperty.
    /// </summary>
    private static Dictionary<string, string> s_skinProperties;

	public bool FullInspector = false;
	

	
	void Awake()
	{
	    Instance = this;
        IsDone = false;
	}
	
	// Use this for initialization
	void Start ()
	{
        // The gatling property is refreshed on every Start, but Mercenary gets its default only
        // when nothing is stored for it yet.
        MercenariesManager.MercenaryInfos gatling = MercenariesManager.GetMercenary(2);
        if (gatling != null)
        {
            SetAddonProperty("MercenaryGatling", gatling.UITextureName);
        }

        if (string.IsNullOrEmpty(TexturesModifier.GetAddonProperty("Mercenary")))
        {
            TexturesModifier.SetAddonProperty("Mercenary", "Mercenari_0004");
        }

        IsDone = false;

        // Created with linear color space and without mipmaps.
        GreenTex = new Texture2D(1, 1, TextureFormat.RGBA32, false, true);
		GreenTex.SetPixel (0, 0, new Color (0, 1, 0, 1));
		
		if (!DisableModification)
		{
		    StartCoroutine(ModifyTextures());
		}
		else
		{
		    IsDone = true;
		}
	}

	/// <summary>
	/// Reruns Awake and Start by hand, which re-registers Instance, builds a new GreenTex and
	/// starts another ModifyTextures coroutine.
	/// </summary>
	public void ComputeModificationAfterLoading()
	{
		IsDone = false;
		Awake();
		Start();
	}

    /// <summary>
    /// Unloads each modification's textures and material and clears Instance; when Disable is set
    /// both steps are skipped.
    /// </summary>
    void OnDestroy()
    {
        IsDone = false;

        if (Disable)
            return;
        if (Modifications != null)
        {
            foreach (TextureModification textureModification in Modifications)
            {
                DestroyTextureModification(textureModification);
            }
        }

        Instance = null;
    }

    /// <summary>
    /// Unloads the layer and mask and nulls their references before unloading the material itself.
    /// </summary>
    private static void DestroyTextureModification(TextureModification textureModification)
    {
        if (textureModification.Layer1 != null)
        {
            Resources.UnloadAsset(textureModification.Layer1);
            textureModification.Layer1 = null;
        }

        if (textureModification.Mask != null)
        {
            Resources.UnloadAsset(textureModification.Mask);
            textureModification.Mask = null;
        }

        if (!textureModification.ShaderColor && textureModification.Layer1 != null && textureModification.MaterialToModify != null)
        {
            Resources.UnloadAsset(textureModification.MaterialToModify.mainTexture);
            textureModification.MaterialToModify = null;
        }

        Resources.UnloadAsset(textureModification.MaterialToModify);
    }

    /// <summary>
    /// Used to compute all modifications after loading ngui
    /// </summary>
    /// <returns>The textures.</returns>
    private IEnumerator ModifyTextures()
    {
        SkinBuilder = GetComponentInChildren<SkinTextureBuilder>();
        if (!Disable)
        {
            // Optional pre-pass, outside the editor, for ClearLayer entries drawn through a render
            // texture: it loads each material and unloads its current main texture, then frees
            // unused assets and waits 0.02 s before drawing.
            if (UnloadTexAtStart && EnableTutoColor)
            {
                foreach (TextureModification textureModification in Modifications)
                {
                    if (!Application.isEditor && textureModification.ClearLayer && !textureModification.ShaderColor)
                    {
                        textureModification.MaterialToModify = Resources.Load(textureModification.MaterialPath.Split('.')[0]) as Material;
                        Resources.UnloadAsset(textureModification.MaterialToModify.mainTexture);
                    }
                }
                Resources.UnloadUnusedAssets();
                yield return new WaitForSeconds(0.02f);
            }

            // Reset to true after each run, so setting it false beforehand skips the pre-pass for
            // that one run only.
            EnableTutoColor = true;

            Color selfColor;
            Color theirColor;

            // Outside CreationMap, a loaded player supplies the colors; otherwise they come from
            // preferences.
            if (GameTools.Player == null || Application.loadedLevelName == "CreationMap")
            {
                selfColor = PlayerPrefsX.GetColor("PlayerColor");
                theirColor = PlayerPrefsX.GetColor("EnemyColor");
            }
            else
            {
                selfColor = GameTools.PlayerColor;
                theirColor = GameTools.EnemyColor;
            }

			// Running total of released layer widths; each time it reaches 2048 the loop frees
			// unused assets and waits 0.08 s. For example, four 512-wide layers reach 2048, flush,
			// and the count restarts at 0.
			int textureIndex = 0 ;


            // Draw each modification
            foreach (TextureModification textureModification in Modifications)
            {
                if (!textureModification.Enabled)
                {
                    continue;
                }

                // ShaderColor entries need no render texture: the material's color is set
                // directly, using the enemy color when Enemy is set.
                if (textureModification.ShaderColor)
                {
                    textureModification.MaterialToModify = Resources.Load(textureModification.MaterialPath.Split('.')[0]) as Material;
                    Color my_color = textureModification.Enemy ? theirColor : selfColor;
                    textureModification.MaterialToModify.color = my_color;
                }
                else
                {
                    // Enemy entries exchange the two color slots so the shader paints them in the
                    // opposite roles.
                    if (textureModification.Enemy)
                    {
                        RenderToTextureMaterial.SetColor("_MyColor", theirColor);
                        RenderToTextureMaterial.SetColor("_TheirColor", selfColor);
                    }
                    else
                    {
                        RenderToTextureMaterial.SetColor("_MyColor", selfColor);
                        RenderToTextureMaterial.SetColor("_TheirColor", theirColor);
                    }
                    if (textureModification.Mask == null)
                    {
                        textureModification.Mask = GreenTex;
                    }

                    DrawToTarget(textureModification);

                    // Outside the editor, ClearLayer entries release their source layer and mask
                    // right after drawing, since the material now holds the render texture.
                    if (!Application.isEditor && textureModification.ClearLayer && !textureModification.ShaderColor)
                    {
                        if (textureModification.Layer1 != null)
                            textureIndex += textureModification.Layer1.width;

                        Resources.UnloadAsset(textureModification.Layer1);
                        textureModification.Layer1 = null;

                        Resources.UnloadAsset(textureModification.Mask);
                        textureModification.Mask = null;

						if( textureIndex >= 2048 )
						{
							textureIndex = 0 ;
                            Resources.UnloadUnusedAssets();
							yield return new WaitForSeconds(0.08f);
						}
                    }
                }
            }

            // Unbinds the last layer and mask from the material so it keeps no reference to
            // released textures.
            Resources.UnloadAsset(RenderToTextureMaterial.GetTexture("_MainTex"));
            Resources.UnloadAsset(RenderToTextureMaterial.GetTexture("_MaskTex"));

            RenderToTextureMaterial.SetTexture("_MainTex", null);
            RenderToTextureMaterial.SetTexture("_MaskTex", null);

            // A second release pass over the ClearLayer entries for any layer or mask still
            // referenced.
            foreach (TextureModification textureModification in Modifications)
            {
                if (!textureModification.Enabled)
                {
                    continue;
                }

                if (!Application.isEditor && textureModification.ClearLayer)
                {
                    if (textureModification.Layer1 != null)
                        Resources.UnloadAsset(textureModification.Layer1);
                    if (textureModification.Mask != null)
                        Resources.UnloadAsset(textureModification.Mask);
                }
            }

            // Yielding on the unload operation waits until it finishes, before the garbage
            // collection and before IsDone is set.
            yield return Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        // Reached both after a full run and when Disable skipped all the work.
        IsDone = true;
    }

    /// <summary>
    /// Draws a TextureModification.Layer1, with TextureModification.Mask and RenderToTextureMaterial, to the texture TextureModification.MaterialToModify
    /// </summary>
    /// <param name="modification">The TextureModification to draw.</param>
    private void DrawToTarget(TextureModification modification)
    {
        // Lazy loading of the UI Material
		if (modification.MaterialToModify==null)
			modification.MaterialToModify = Resources.Load( modification.MaterialPath.Split( '.' )[ 0 ] ) as Material ;

        // Search for texture
        modification.Layer1 = (modification.MaterialToModify.mainTexture) as Texture2D;
        // Layer1 is taken from the material's current main texture first. After an earlier run
        // that texture is a RenderTexture, so the Texture2D cast yields null and the source is
        // reloaded from Layer1Path.
        if (modification.Layer1 == null)
        {
            // Try to load the layer1 if not found
            modification.Layer1 = Resources.Load(modification.Layer1Path.Split('.')[0]) as Texture2D;
        }
        // Load the mask
        modification.Mask = Resources.Load(modification.MaskPath.Split('.')[0]) as Texture2D;

        // Put the mask in the RenderToTextureMaterial shader
        RenderToTextureMaterial.SetTexture("_MainTex", modification.Layer1);
        // A mask that fails to load leaves a null mask bound to the material.
        RenderToTextureMaterial.SetTexture("_MaskTex", modification.Mask);

        // The layer to modify does not not have a texture
        if (modification.Layer1 == null)
        {
            // Without a layer no render texture is created and the material keeps its current main
            // texture.
            return;
        }

        // Make RenderTexture the same size of TextureModification.Layer1
        RenderTexture newRT = new RenderTexture(modification.Layer1.width, modification.Layer1.height, 0, RenderTextureFormat.ARGB32);
        newRT.filterMode = FilterMode.Trilinear;

        // Making the new texture active sends every following DrawTexture, including those inside
        // SkinBuilder and SkinMacroBuilder, into it until it is reset at the end.
        RenderTexture.active = newRT;
        GL.PushMatrix();
        // Pixel coordinates with bottom set to the height and top set to 0, so rectangles below
        // are given in texels of Layer1.
        GL.LoadPixelMatrix(0, modification.Layer1.width, modification.Layer1.height, 0);
        // Starts from transparent white, so texels that nothing is drawn over stay transparent.
        GL.Clear(true, true, new Color(1.0f, 1.0f, 1.0f, 0.0f));

        // Draw the texture ( will be draw in the renderTexture )
        Graphics.DrawTexture(new Rect(0, 0, modification.Layer1.width, modification.Layer1.height), modification.Layer1, 0, 0, 0, 0, RenderToTextureMaterial);

        // The soldier skin is drawn even when DisableSkin is set; only the helmet and macro skins
        // honor that flag.
        if (SkinBuilder != null && modification.Skin == SkinType.Soldier)
        {
            SkinBuilder.DrawSoldierSkin();
        }

        if (!DisableSkin)
        {
            if (SkinBuilder != null && modification.Skin == SkinType.Helmet)
            {
                SkinBuilder.DrawDeathSkin(modification.Enemy);
            }

            // ChangeSkin receives Name, which reads Layer1.name; Layer1 is known to be non-null at
            // this point.
            if (GetComponentInChildren<SkinMacroBuilder>() != null && modification.Skin == SkinType.Macro)
            {
                GetComponentInChildren<SkinMacroBuilder>().ChangeSkin(modification.Name);
            }
        }

        // Addons are packed left to right starting at the bottom edge of the layer and wrap to the
        // row above.
        int modifierX = 0;
        int modifierY = 0;
        foreach (TextureModificationAddon addon in modification.Addons)
        {
            // Only the first {...} pair is replaced. With Mercenary stored as Mercenari_0004, the
            // name {Mercenary}_icon becomes Mercenari_0004_icon; an unset property gives just
            // _icon.
            int startIndex = addon.TextureName.IndexOf('{');
            int endIndex = addon.TextureName.IndexOf('}');

            string texName = addon.TextureName;
            if (startIndex > -1 && endIndex > -1)
            {
                string property = texName.Substring(startIndex + 1, endIndex - (startIndex + 1));

                string propertyValue = GetAddonProperty(property);

                texName = propertyValue + texName.Substring(endIndex + 1, texName.Length - (endIndex + 1));
            }

            Texture2D addonTexture = Resources.Load<Texture2D>(texName);
            // A missing addon texture is skipped and takes up no space in the layout.
            if (addonTexture == null)
                continue;
            // The mask is looked up under Mask/ with the same resolved name and may be null.
            Texture2D addonMask = Resources.Load<Texture2D>("Mask/" + texName);

            RenderToTextureMaterial.SetTexture("_MainTex", addonTexture);
            RenderToTextureMaterial.SetTexture("_MaskTex", addonMask);

            Graphics.DrawTexture(new Rect(modifierX, modification.Layer1.height - addonTexture.height - modifierY, addonTexture.width, addonTexture.height), addonTexture, 0, 0, 0, 0 ,RenderToTextureMaterial);
            modifierX += addonTexture.width;
            // Wrapping tests whether another addon of the same width would still fit. On a 256x256
            // layer with 64x64 addons, the first three sit at x 0, 64 and 128 with y 192; after
            // the third, 192+64 reaches 256, so the fourth starts at x 0, y 128.
            if (modifierX + addonTexture.width >= modification.Layer1.width)
            {
                modifierX = 0;
                modifierY += addonTexture.height;
            }

            // Unbinding before unloading keeps the material from pointing at released textures.
            RenderToTextureMaterial.SetTexture("_MainTex", null);
            RenderToTextureMaterial.SetTexture("_MaskTex", null);

            Resources.UnloadAsset(addonTexture);
            Resources.UnloadAsset(addonMask);
        }

        GL.PopMatrix();

        // Association of the newly build RenderTexture to the desired material
		if( modification.MaterialToModify != null )
		{
			// A render texture left from an earlier run is released and destroyed once the new one
			// is assigned; an original Texture2D is left alone.
			RenderTexture oldRT = modification.MaterialToModify.mainTexture as RenderTexture;
        	modification.MaterialToModify.mainTexture = newRT;
			if (oldRT != null && oldRT != newRT)
			{
				oldRT.Release();
				Destroy(oldRT);
			}
		}

        // Restores the default render target; the new render texture now belongs to the material.
        RenderTexture.active = null;
    }

    /// <summary>
    /// Copies the currently active render target, at Layer1's size, into a temporary texture and
    /// writes it as PNG, so it must run while the target is still active.
    /// </summary>
    private void SaveScreenToFile(string fileName , TextureModification modification)
    {
        float start = Time.realtimeSinceStartup;
		Texture2D tex = new Texture2D(modification.Layer1.width, modification.Layer1.height, TextureFormat.ARGB32, false);
		tex.ReadPixels(new Rect(0, 0, modification.Layer1.width, modification.Layer1.height), 0, 0);
        tex.Apply();
        SaveTextureToFile(tex, fileName);
        Destroy(tex);
    }

    /// <summary>
    /// Writes PNG bytes to fileName under persistentDataPath, replacing any existing file.
    /// </summary>
    private void SaveTextureToFile(Texture2D texture, string fileName)
    {
        byte[] bytes = texture.EncodeToPNG();

        using (var stream = File.Open(Application.persistentDataPath + "/" + fileName, FileMode.Create))
        {
            var binaryWriter = new BinaryWriter(stream);
            binaryWriter.Write(bytes);
        }
    }

    /// <summary>
    /// Inserts the value or overwrites the existing one for that key.
    /// </summary>
    public static void SetAddonProperty(string property, string value)
    {
        if (s_addonProperties == null)
        {
            s_addonProperties = new Dictionary<string, string>();
        }

        if (!s_addonProperties.ContainsKey(property))
        {
            s_addonProperties.Add(property, value);
        }
        else
        {
            s_addonProperties[property] = value;
        }
    }

    /// <summary>
    /// Returns an empty string, never null, both when the store was never created and when the key
    /// is absent.
    /// </summary>
    public static string GetAddonProperty(string property)
    {
        if (s_addonProperties == null)
        {
            return string.Empty;
        }

        if (!s_addonProperties.ContainsKey(property))
        {
            return string.Empty;
        }

        return s_addonProperties[property];
    }

    /// <summary>
    /// Same insert-or-overwrite behavior as SetAddonProperty, on the separate skin store.
    /// </summary>
    public static void SetSkinProperty(string property, string value)
    {
        if (s_skinProperties == null)
        {
            s_skinProperties = new Dictionary<string, string>();
        }

        if (!s_skinProperties.ContainsKey(property))
        {
            s_skinProperties.Add(property, value);
        }
        else
        {
            s_skinProperties[property] = value;
        }
    }

    /// <summary>
    /// Returns an empty string when the store or the key is missing.
    /// </summary>
    public static string GetSkinProperty(string property)
    {
        if (s_skinProperties == null)
        {
            return string.Empty;
        }

        if (!s_skinProperties.ContainsKey(property))
        {
            return string.Empty;
        }

        return s_skinProperties[property];
    }
}

/// <summary>
/// Serialized settings for one recolored material. The paths keep their file extension and the code
/// cuts at the first dot before loading, so UI/Atlas.mat loads UI/Atlas. The NonSerialized fields
/// hold runtime references filled during drawing.
/// </summary>
[System.Serializable]
public class TextureModification : IComparable<TextureModification>
{
    [NonSerialized]
	public Material MaterialToModify;
    public string MaterialPath;

    [NonSerialized]
	public Texture2D Layer1;
	public string Layer1Path;

    [NonSerialized]
    public Texture2D Mask;
    public string MaskPath;
    public string OriginalMaskPath;

	public bool Enabled = true;
    public bool Enemy;
    public bool ClearLayer = true;
	
    public bool ShaderColor;

    public SkinType Skin;
	
	public List<TextureModificationAddon> Addons;

    [NonSerialized]
    public bool visible;

    public bool deleteConfirm;

    /// <summary>
    /// Empty paths keep the Split calls from running on null strings.
    /// </summary>
    public TextureModification()
    {
        MaterialPath = string.Empty;
        Layer1Path = string.Empty;
        MaskPath = string.Empty;
    }

    /// <summary>
    /// Asset name of the loaded layer; it needs Layer1 to be set.
    /// </summary>
    public string Name
    {
        get
        {
            return Layer1.name;
        }
    }

    #region IComparable Members

    /// <summary>
    /// Orders entries by string comparison of MaterialPath, so sorting places entries for the same
    /// material next to each other.
    /// </summary>
    public int CompareTo(TextureModification other)
    {
        return string.Compare(MaterialPath, other.MaterialPath );
    }

    #endregion
}

/// <summary>
/// TextureName is a resource path that may hold one {property} placeholder, resolved through
/// GetAddonProperty.
/// </summary>
[System.Serializable]
public class TextureModificationAddon
{
    public string TextureName;
}
