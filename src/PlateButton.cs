/*
 * Acts as one of the league plates on the ranking screen. A click selects this plate, unless it
 * comes within two seconds of TimerRankingOpen. Selecting tells the other plates to unselect,
 * draws this plate on top with its outline, and then either asks LevelCreation for the league
 * ranking or, for a negative LeagueID, shows the friends ranking. The indicator appears only on
 * the plate whose LeagueID matches the player's league.
 */
using UnityEngine;

public class PlateButton : MonoBehaviour
{
    /// <summary>
    /// Shared by every plate; clicks are ignored while realtimeSinceStartup is less than two
    /// seconds past this value.
    /// </summary>
    public static float TimerRankingOpen = 0;
    /// <summary>
    /// Plate1 to Plate5 stand for LeagueID 0 to 4; SelectPlate unselects each of them whose index
    /// differs from this plate's LeagueID.
    /// </summary>
    public PlateButton Plate1 = null;
    public PlateButton Plate2 = null;
    public PlateButton Plate3 = null;
    public PlateButton Plate4 = null;
    public PlateButton Plate5 = null;
    public int LeagueID = 0;
    public GameObject Indicator;


    private UISprite myPlate;
    private GameObject outline;

    public void Start()
    {
        myPlate = GetComponent<UISprite>();
        outline = transform.FindChild("outline_BG").gameObject;
    }

    public void ForceSelectMap()
    {
        SelectPlate();
    }

    public void OnClic()
    {
        // For example, with TimerRankingOpen at 10.0, a click at 11.5 gives 1.5, so the click is
        // dropped.
        if (Time.realtimeSinceStartup - TimerRankingOpen < 2)
            return; 
        SelectPlate();
        AudioController.Play("Gui_TechTree_Slot_Focus");
    }

    void SelectPlate()
    {
        if (LeagueID != 0)
            Plate1.OnUselect();
        if (LeagueID != 1)
            Plate2.OnUselect();
        if (LeagueID != 2)
            Plate3.OnUselect();
        if (LeagueID != 3)
            Plate4.OnUselect();
        if (LeagueID != 4)
            Plate5.OnUselect();
        // Depth 98 against the 95 set in OnUselect draws the selected plate above the others.
        myPlate.depth = 98;
        outline.SetActive(true);
        // IDs of zero or more are league rankings; a negative ID shows the friends ranking
        // instead.
        if (LeagueID >= 0)
        {
            GameObject.Find("RankingTweenPanel").GetComponent<RankingPanelController>().ShowInviteFriends = false;
            StartCoroutine(LevelCreation.Instance.AskLeagueRanking(LeagueID));
        }
        else
        {
            LevelCreation.Instance.ShowFriendsRanking(LeagueID);
        }
    }

    public void HidePastille()
    {
        if (Indicator != null)
        {
            Indicator.SetActive(GameTools.Player.PlayerLeagueID == LeagueID);
            Indicator.GetComponent<UISprite>().color = GameTools.PlayerColor;
        }
    }

    public void OnUselect()
    {
        // Returns early when Start has not yet cached the sprite.
        if (myPlate == null)
            return;
        myPlate.depth = 95;
        outline.SetActive(false);
        if (Indicator != null)
        {
            Indicator.SetActive(GameTools.Player.PlayerLeagueID == LeagueID);
        }
    }
}
