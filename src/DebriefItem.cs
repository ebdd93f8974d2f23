/*
 * Holds the scene references of one debrief line, its labels, sprites, star and area lists and
 * result objects, plus data kept for it. It has no logic of its own, so the code that builds the
 * line fills them.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

// One line of the defence debrief ("Macro3/DebriefItem"): a game an attacker played against the player's map.
public class DebriefItem : MonoBehaviour
{
	public UILabel LabelPseudo;
	public UILabel LabelPlusRank;
	public UILabel LabelRank;
	public UILabel LabelDate;
	public UILabel LabelMedals;
	public UILabel LabelXP;
	public UISprite SpriteLeague;
	public UISprite ColoredArea;
	public UISprite Flag;
	public UISprite Medal;
	public List<GameObject> Stars = new List<GameObject>();
	public List<GameObject> AreaPositions = new List<GameObject>();
	public List<UISprite> AreasLeft = new List<UISprite>();
	public List<UISprite> AreasRight = new List<UISprite>();
	public List<UISprite> SpritesPlayer = new List<UISprite>();
	public List<UISprite> SpriteEnemies = new List<UISprite>();
	public GameObject RevengeButton;
	public GameObject RevengeNotAvailable;
	public GameObject Victory;
	public GameObject Defeat;
	public GameObject RIP;

	/// <summary>
	/// The fields from here down are set at runtime rather than in the editor: the soldier skin,
	/// area, colour index and the game's raw JSON description.
	/// </summary>
	[HideInInspector]
	public string SoldierSkin;
	[HideInInspector]
	public int AreaID;
	[HideInInspector]
	public int ColorIndex;
	[HideInInspector]
	public JSONNode Description;
}
