/*
 * Holds the labels and color sprites that show one player's versus-screen stats.
 */
using UnityEngine;

public class VersusPlayerInfos : MonoBehaviour
{
    public UILabel LabelLogin;
    public UILabel LabelLevel;
    public UILabel LabelLife;
    public UILabel LabelDamage;
    public UISprite[] SpriteTargetColors;


}
