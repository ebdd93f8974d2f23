/*
 * Fills one ranking line from a RankingEntry or from raw values and keeps the name, elo and ranks
 * for later reads. SetRank only stores the ranks. RankVariation must then be called to set the
 * arrow sprite.
 */
using System.Collections.Generic;
using UnityEngine;

// One line of the ranking panel: rank, name (golden when bought), title, medals, elo and the move since the last tick.
public class RankingUIEntryContainer : MonoBehaviour
{
	public UILabel RankLabel;
	public UILabel NameLabel;
	public UILabel EloLabel;
	public UILabel TitleLabel;
	public UISprite ColorSprite;
	public UISprite VariationSprite;
	public List<UISprite> MedalSprites = new List<UISprite>();
	public GameObject InviteFriends;
	public GameObject InviteFriendsHC;

	Transform m_parent;
	string m_playerName;
	int m_elo;
	int m_rank;
	int m_olderRank;

	public void FindParent()
	{
		m_parent = transform.parent;
	}

	public void Initialise(RankingEntry entry)
	{
		// The invite object shows only when there is no entry.
		if (InviteFriends != null)
			InviteFriends.SetActive(entry == null);
		if (entry == null)
			return;
		// A colorID of -1 leaves ColorSprite unchanged, and title 600 turns the name gold as if
		// bought.
		Initialise(entry.Name, entry.Elo, -1, entry.TitleID, entry.MedalsID, entry.colorName, entry.TitleID == 600);
		SetRank(entry.Rank, entry.OlderRank);
	}

	public void Initialise(string playerName, int elo, int colorID, int titleID, List<int> medals, bool goldName, bool specialTitle)
	{
		m_elo = elo;
		if (EloLabel != null)
			EloLabel.text = elo.ToString();
		if (ColorSprite != null && colorID >= 0)
			ColorSprite.color = ColorTool.GetColorFromIndex(colorID);
		InitialiseName(playerName, goldName, specialTitle);
		InitialiseTitle(titleID);
		InitialiseMedal(medals);
	}

	public void InitialiseName(string playerName, bool goldName, bool specialTitle)
	{
		m_playerName = playerName;
		// Localisation is turned off so the player's name is shown as written and not looked up as
		// a key.
		NameLabel.LocalisationAvailable = false;
		NameLabel.text = playerName;
		NameLabel.color = goldName || specialTitle ? new Color(1f, 0.84f, 0f) : Color.white;
	}

	public void InitialiseTitle(int titleID)
	{
		if (TitleLabel != null)
			TitleLabel.text = titleID > 0 ? "Title_" + titleID : string.Empty;
	}

	public void InitialiseMedal(List<int> medals)
	{
		for (int i = 0; i < MedalSprites.Count; ++i)
		{
			// Extra medals are ignored, sprites without a medal are hidden, and a null list hides
			// them all; with 2 medals and 3 sprites, only the first two show.
			bool shown = medals != null && i < medals.Count;
			MedalSprites[i].gameObject.SetActive(shown);
			if (shown)
				MedalSprites[i].spriteName = "Medal_" + medals[i];
		}
	}

	public int GetElo()
	{
		return m_elo;
	}

	public string GetPlayerName()
	{
		return m_playerName;
	}

	public void SetRank(int rank, int olderRank)
	{
		m_rank = rank;
		m_olderRank = olderRank;
	}

	// Up, down or same arrow against the rank of the last tick.
	public void RankVariation()
	{
		if (VariationSprite == null)
			return;
		// An older rank of 0 counts as no previous rank and shows Same; rank 3 after 5 shows Up,
		// and rank 5 after 3 shows Down.
		VariationSprite.spriteName = m_olderRank == 0 || m_olderRank == m_rank ? "Ranking_Same" : (m_rank < m_olderRank ? "Ranking_Up" : "Ranking_Down");
	}

	public void SetInviteFriends()
	{
		if (InviteFriends != null)
			InviteFriends.SetActive(true);
		NameLabel.text = "Invite_Friends";
		RankLabel.text = string.Empty;
	}

	public void RemoveInvitFriendsHC()
	{
		if (InviteFriendsHC != null)
			InviteFriendsHC.SetActive(false);
	}
}
