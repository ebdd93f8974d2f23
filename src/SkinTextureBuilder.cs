/*
 * Composites soldier and helmet skins into whatever render target and pixel matrix the caller has
 * active, recoloring each skin through a mask with the player and enemy colors read from
 * preferences. Both drawing methods first call LoadTexturesAndMasks, which fills the four shared
 * skin and mask fields for the own and opposing skins under a given root path. They then draw with
 * those textures and unload them. The skin fields hold usable textures only between loading and
 * those unload calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinTextureBuilder : MonoBehaviour {
	
	/// <summary>
	/// Material used for the sheet drawn by DrawSoldierSkin; its color slots are swapped partway
	/// through that method and put back in normal order before it returns.
	/// </summary>
	public Material RenderToTextureMaterial;
    public Material DeathBuilderMaterial;
	
	/// <summary>
	/// One entry per helmet copy drawn by DrawDeathSkin; an empty list draws nothing, but the
	/// loaded skins are still unloaded.
	/// </summary>
	public List<HelmetTextureInfo> HelmetInfo;

    /// <summary>
    /// Filled by LoadTexturesAndMasks and unloaded at the end of each draw, so they must be loaded
    /// again before any further use.
    /// </summary>
    [HideInInspector]
	public Texture2D MySkin;
    [HideInInspector]
    public Texture2D TheirSkin;
    [HideInInspector]
    public Texture2D MySkinMask;
    [HideInInspector]
    public Texture2D TheirSkinMask;

    [HideInInspector]
    public Texture2D SoldierTexture;
    [HideInInspector]
    public Texture2D SoldierMaskTexture;
	
	/// <summary>
	/// Draws three textures into the active target at vertical offsets 0 (own skin), 256 (opposing
	/// skin) and 512 (shooting sprite), in the pixel coordinates of the caller's matrix.
	/// </summary>
	public void DrawSoldierSkin()
	{
		Color MyColor;
        Color TheirColor;

        MyColor = PlayerPrefsX.GetColor("PlayerColor");
        TheirColor = PlayerPrefsX.GetColor("EnemyColor");

        LoadTexturesAndMasks("RuntimeModification/Skins/Soldiers/Micro");

        RenderToTextureMaterial.SetColor("_MyColor", MyColor);
        RenderToTextureMaterial.SetColor("_TheirColor", TheirColor);

        RenderToTextureMaterial.SetTexture("_MainTex", MySkin);
        RenderToTextureMaterial.SetTexture("_MaskTex", MySkinMask);

        Graphics.DrawTexture(new Rect(0, 0, MySkin.width, MySkin.height), MySkin, 0, 0, 0, 0, RenderToTextureMaterial);
		
		Texture2D ShootinSoldierTexture = Resources.Load("RuntimeModification/Skins/Shoot/ShootinSoldier") as Texture2D;
        Texture2D ShootinSoldierTextureMask = Resources.Load("RuntimeModification/Skins/Shoot/Mask/ShootinSoldier") as Texture2D;

        RenderToTextureMaterial.SetTexture("_MainTex", ShootinSoldierTexture);
        RenderToTextureMaterial.SetTexture("_MaskTex", ShootinSoldierTextureMask);

        Graphics.DrawTexture(new Rect(0, 512, ShootinSoldierTexture.width, ShootinSoldierTexture.height), ShootinSoldierTexture, 0, 0, 0, 0, RenderToTextureMaterial);

        // The opposing skin goes through the same material with the two color slots exchanged, so
        // it is tinted with the colors in opposite roles.
        RenderToTextureMaterial.SetColor("_MyColor", TheirColor);
        RenderToTextureMaterial.SetColor("_TheirColor", MyColor);

        RenderToTextureMaterial.SetTexture("_MainTex", TheirSkin);
        RenderToTextureMaterial.SetTexture("_MaskTex", TheirSkinMask);

        Graphics.DrawTexture(new Rect(0, 256, TheirSkin.width, TheirSkin.height), TheirSkin, 0, 0, 0, 0, RenderToTextureMaterial);
		
        // Putting the normal color order back leaves the material as the next own-side draw
        // expects it.
        RenderToTextureMaterial.SetColor("_MyColor", MyColor);
        RenderToTextureMaterial.SetColor("_TheirColor", TheirColor);
        // After these unloads the skin fields refer to released assets; a later draw has to call
        // LoadTexturesAndMasks again.
        Resources.UnloadAsset(MySkin);
        Resources.UnloadAsset(MySkinMask);
        Resources.UnloadAsset(TheirSkin);
        Resources.UnloadAsset(TheirSkinMask);
        Resources.UnloadAsset(ShootinSoldierTexture);
        Resources.UnloadAsset(ShootinSoldierTextureMask);
		Debug.Log("EndDrawSkin: " + Time.realtimeSinceStartup);
    }

    /// <summary>
    /// Resolves resource paths for the own and opposing skins and masks, loads them, then retries
    /// SoldierSkin_000 under rootPath for each texture that did not load; if that retry also fails
    /// the field stays null.
    /// </summary>
    private void LoadTexturesAndMasks(string rootPath)
    {
        string MySkinPath;
        string TheirSkinPath;
        string MySkinMaskPath;
        string TheirSkinMaskPath;

        if (GameTools.Player == null)
        {
            // With no player the default skin number is zero-padded: DefaultSkin 3 gives
            // /SoldierSkin_03 here and /SkinsMasks/SoldierSkin_003 for the mask further down.
            MySkinPath = "/SoldierSkin_" + string.Format("{0:00}", GlobalsVariables.DefaultSkin);
        }
        else
        {
            MySkinPath = "/" + GameTools.Player.SoldierSkinName;
        }

        // Without an attack target the opposing skin comes from SkinMacroBuilder.SoldierSkin, or
        // SoldierSkin_00 when that is null.
        if (LevelAttack.PlayerToAttack == null) //mode solo
        {
            if (SkinMacroBuilder.SoldierSkin != null)
                TheirSkinPath = "/" + SkinMacroBuilder.SoldierSkin;
            else
                TheirSkinPath = "/SoldierSkin_00";
        }
        else
        {
            TheirSkinPath = "/" + LevelAttack.PlayerToAttack.SoldierSkinName;
        }

        MySkin = Resources.Load(rootPath + MySkinPath) as Texture2D;
        TheirSkin = Resources.Load(rootPath + TheirSkinPath) as Texture2D;

        if (GameTools.Player == null)
        {
            MySkinMaskPath = "/SkinsMasks/SoldierSkin_" + string.Format("{0:000}", GlobalsVariables.DefaultSkin);
        }
        else
        {
            MySkinMaskPath = "/SkinsMasks/" + GameTools.Player.SoldierSkinName;
        }

        if (LevelAttack.PlayerToAttack == null) //mode solo
        {
            if (SkinMacroBuilder.SoldierSkin != null)
                TheirSkinMaskPath = "/SkinsMasks/" + SkinMacroBuilder.SoldierSkin;
            else
                TheirSkinMaskPath = "/SkinsMasks/SoldierSkin_00";
        }
        else
        {
            TheirSkinMaskPath = "/SkinsMasks/" + LevelAttack.PlayerToAttack.SoldierSkinName;
        }

        MySkinMask = Resources.Load(rootPath + MySkinMaskPath) as Texture2D;
        TheirSkinMask = Resources.Load(rootPath + TheirSkinMaskPath) as Texture2D;

        if (MySkin == null)
        {
            MySkin = Resources.Load(rootPath + "/SoldierSkin_000") as Texture2D;
        }
        if (TheirSkin == null)
        {
            TheirSkin = Resources.Load(rootPath + "/SoldierSkin_000") as Texture2D;
        }
        if (MySkinMask == null)
        {
            MySkinMask = Resources.Load(rootPath + "/SkinsMasks/SoldierSkin_000") as Texture2D;
        }
        if (TheirSkinMask == null)
        {
            TheirSkinMask = Resources.Load(rootPath + "/SkinsMasks/SoldierSkin_000") as Texture2D;
        }
    }
	
	/// <summary>
	/// Draws the chosen side's helmet skin once per HelmetInfo entry through DeathBuilderMaterial,
	/// returning before any drawing when that side's skin or mask is still null after the fallback.
	/// </summary>
	public void DrawDeathSkin(bool isEnemy)
	{
        Debug.Log("EndDrawSkin: " + Time.realtimeSinceStartup);
		
		Color MyColor;
        Color TheirColor;

        MyColor = PlayerPrefsX.GetColor("PlayerColor");
        TheirColor = PlayerPrefsX.GetColor("EnemyColor");

        LoadTexturesAndMasks("RuntimeModification/Skins/Soldiers/helmet");

        if (isEnemy)
        {
            if (TheirSkin == null || TheirSkinMask == null)
                return;
        }
        else if (MySkin == null || MySkinMask == null)
            return;

        // For an enemy the color slots are exchanged, matching the opposing-skin pass in
        // DrawSoldierSkin.
        if (isEnemy)
        {
            DeathBuilderMaterial.SetTexture("_MainTex", TheirSkin);
            DeathBuilderMaterial.SetTexture("_MaskTex", TheirSkinMask);
            DeathBuilderMaterial.SetColor("_MyColor", TheirColor);
            DeathBuilderMaterial.SetColor("_TheirColor", MyColor);
        }
        else
        {
            DeathBuilderMaterial.SetTexture("_MainTex", MySkin);
            DeathBuilderMaterial.SetTexture("_MaskTex", MySkinMask);
            DeathBuilderMaterial.SetColor("_MyColor", MyColor);
            DeathBuilderMaterial.SetColor("_TheirColor", TheirColor);
        }

        
        for (int i = 0; i < HelmetInfo.Count; ++i)
        {
            HelmetTextureInfo info = HelmetInfo[i];

            // Per-entry tint; its alpha is also handed to the shader separately as _Alpha.
            DeathBuilderMaterial.SetColor("_AddColor", info.AddColor);
            DeathBuilderMaterial.SetFloat("_Alpha", info.AddColor.a);

            // Push and Pop keep each entry's transform from piling onto the next entry or leaking
            // into the caller's pixel matrix.
            GL.PushMatrix();

            // The combined matrix turns the drawing by ZRotation degrees about the skin's center
            // and then shifts it by position: for a 128x128 skin, position (10,20) and ZRotation
            // 90, the center (64,64) lands at (74,84) and corner (0,0) at (138,20).
            int texWidth = 32;
            int texHeight = 32;
            if (isEnemy)
            {
                texWidth = TheirSkin.width;
                texHeight = TheirSkin.height;
            }
            else
            {
                texWidth = MySkin.width;
                texHeight = MySkin.height;
            }

            
            // multiplication order is inverted
            GL.MultMatrix(Matrix4x4.TRS(new Vector3(info.position.x + texWidth/2, info.position.y + texHeight/2, 0), Quaternion.Euler(new Vector3(0f, 0f, 0f)), Vector3.one) *
                          Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(new Vector3(0f, 0f, info.ZRotation)), Vector3.one) *
                          Matrix4x4.TRS(new Vector3(-texWidth/2, -texHeight/2, 0), Quaternion.Euler(new Vector3(0f, 0f, 0f)), Vector3.one));

            //x,y,width,height
            if (isEnemy)
                Graphics.DrawTexture(new Rect(0, 0, TheirSkin.width, TheirSkin.height), TheirSkin, new Rect(0f, 0f, 1f, 1f), 0, 0, 0, 0, Color.black, DeathBuilderMaterial);
            else
                Graphics.DrawTexture(new Rect(0, 0, MySkin.width, MySkin.height), MySkin, new Rect(0f, 0f, 1f, 1f), 0, 0, 0, 0, Color.black, DeathBuilderMaterial);

            GL.PopMatrix();
        }

        // All four fields are unloaded, even though only one side was drawn, because
        // LoadTexturesAndMasks loaded both sides.
        Resources.UnloadAsset(MySkin);
        Resources.UnloadAsset(MySkinMask);
        Resources.UnloadAsset(TheirSkin);
        Resources.UnloadAsset(TheirSkinMask);
    }
}

/// <summary>
/// Placement of one helmet copy: pixel offset, rotation about Z in degrees, and a tint passed as
/// _AddColor whose alpha also feeds _Alpha; the tint defaults to black.
/// </summary>
[System.Serializable]
public class HelmetTextureInfo
{
    public Vector2 position;
    public float ZRotation;

    public Color AddColor = Color.black;
}
