/*
 * Manages one territory area on a map screen. On Awake it finds its Locks and Points children and
 * collects the TileMacro components under Points into a sorted Tiles list. Start adds a training
 * button and difficulty viewers, depending on which of LevelCreation or LevelAttack exists and
 * what state it is in. ComputeMapCost sums the cost of the items placed on the tiles. UpdateCost
 * shows that total on the CostSpriteArea child made by CreateCostSprite and checks it against
 * LevelCreation's CostMax. Helpers look up tiles by index, unlock tiles and read named child
 * points.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AreaBehavior : MonoBehaviour
{
    public int AreaId;
    public int OrderId;
    public int SubId;

    /// <summary>
    /// Set by ComputeMapCost to the extra cost passed in plus each placed item's cost, then
    /// compared against CostMax by UpdateCost and IsCostValid.
    /// </summary>
    public int CurrentCost { get; set; }

    [HideInInspector]
    public List<TileMacro> Tiles; // Tiles of the area

    Transform m_locksParent;

    public GameObject LocksParent
    {
        get { return m_locksParent.gameObject; }
    }

    [HideInInspector]
    public GameObject TrainingButton;
    [HideInInspector]
    public GameObject CostSprite;
    [HideInInspector]
    public GameObject DifficultySelector;

    /// <summary>
    /// Start position of the animation
    /// </summary>
    public GameObject TrainingStartPoint;
    public GameObject CostPoint;
    public GameObject DifficultyPoint;

    GameObject m_pointsParent;
    public GameObject PointsParent
    {
        get { return m_pointsParent; }
    }
    /// <summary>
    /// Indices of tiles unlocked through UnlockTiles, each held at most once.
    /// </summary>
    List<int> m_unlockedTiles;
    public List<int> UnlockedTiles
    {
        get { return m_unlockedTiles; }
    }

    void Awake()
    {
        m_locksParent= transform.FindChild("Locks");
        m_pointsParent = transform.FindChild("Points").gameObject;

        m_unlockedTiles = new List<int>();

        // Only direct children of Points are examined, and children without a TileMacro are
        // skipped.
        for (int i = 0; i < m_pointsParent.transform.childCount; ++i)
        {
            GameObject child = m_pointsParent.transform.GetChild(i).gameObject;

            if (child.GetComponent<TileMacro>() == null)
                continue;

            Tiles.Add(child.GetComponent<TileMacro>());
        }

        // Sort uses TileMacro's own comparison; GetTileMacro searches by Index, so lookups do not
        // depend on this order.
        Tiles.Sort();

        // The cost sprite is made in every level-creation state except choosing difficulty, and
        // not at all when there is no LevelCreation instance.
        if (LevelCreation.Instance != null && LevelCreation.Instance.State != LevelCreation.LevelCreationState.ChooseDifficulty)
            CreateCostSprite();
    }

    void Start()
    {
        // The training button appears only in level creation, and not while validating territory
        // or choosing difficulty.
        if (LevelCreation.Instance != null && LevelCreation.Instance.State != LevelCreation.LevelCreationState.ValidateTerritory
            && LevelCreation.Instance.State != LevelCreation.LevelCreationState.ChooseDifficulty)
            CreateTraining();

        // Create attack menu
        if (LevelAttack.Instance != null && !LevelAttack.ReplayMode && !LevelAttack.Instance.IsViewOnlyMode)
        {
            // Viewers are made for areas not yet attacked, and also for the area currently
            // selected as the attack target even if it was attacked; replay and view-only modes
            // skip this block.
            if (!LevelAttack.AttackedMapIDs.Contains(AreaId) || MacroLevelCommon.Instance.Areas[LevelAttack.CurrentMapToAttackSelected].AreaId == AreaId)
            {
                CreateAttackViewers();
            }
        }

        if (LevelAttack.Instance != null && LevelAttack.ViewOnlyMode)
        {
            CreateAttackViewers();
        }
    }

    /// <summary>
    /// Create only the difficulty menu
    /// </summary>
    public void CreateAttackViewers()
    {
        // Uses the same prefab as CreateTerritoryButtons but names it DifficultyViewer, places it
        // on DifficultyPoint and resets its ShowDifficultySelector.
        GameObject viewer = (GameObject)GameObjectExtension.Instantiate("Territories/DifficultySelector", Vector3.zero, Quaternion.identity);
        viewer.name = "DifficultyViewer";
        GenericTool.SetParentNGUI(viewer, gameObject);

        viewer.transform.position = DifficultyPoint.transform.position;
        viewer.GetComponentInChildren<ShowDifficultySelector>().Reset();
    }

    public void CreateCostSprite()
    {
        // An existing CostSpriteArea child is reused and re-activated; otherwise the prefab is
        // instantiated and given that name, so UpdateCost can find it by name later.
        Transform costSpriteArea = transform.Find("CostSpriteArea");

        if (costSpriteArea != null)
        {
            costSpriteArea.gameObject.SetActive(true);
            CostSprite = costSpriteArea.gameObject;
        }
        else
        {
            CostSprite = (GameObject)GameObjectExtension.Instantiate("Macro3/CostSprite", Vector3.zero, Quaternion.identity);
            CostSprite.name = "CostSpriteArea";
            CostSprite.transform.position = CostPoint.transform.position;
            GenericTool.SetParentNGUI(CostSprite, gameObject);
            CostSprite.SetActive(true);
        }

        // Starts flattened (y scale 0) and tweens to 1.75 on every axis over 0.3 seconds; the
        // added curve keys reach 1.5 at 60% of the time and 0.9 at 90%, giving an
        // overshoot-and-settle pop.
        CostSprite.transform.localScale = new Vector3(1.75f, 0, 1);
        TweenScale scale = TweenScale.Begin(CostSprite, 0.3f, Vector3.one * 1.75f);
        scale.animationCurve.AddKey(0.6f, 1.5f);
        scale.animationCurve.AddKey(0.9f, 0.9f);
    }

    public void CreateTerritoryButtons(bool popAnimation = false)
    {
        // With difficulty change disabled, no selector is created or animated.
        if (!GlobalsVariables.EnableDifficultyChange)
            return;

        // Created once and kept, so later calls only replay the pop animation when asked.
        // Placement falls back to CostPoint when no DifficultyPoint is set.
        if (DifficultySelector == null)
        {
            DifficultySelector = (GameObject)GameObjectExtension.Instantiate("Territories/DifficultySelector", Vector3.zero, Quaternion.identity);
            DifficultySelector.name = "DifficultySelector";

            if (DifficultyPoint != null)
                DifficultySelector.transform.position = DifficultyPoint.transform.position;
            else
                DifficultySelector.transform.position = CostPoint.transform.position;

            GenericTool.SetParentNGUI(DifficultySelector, gameObject);
        }

        if (popAnimation)
        {
            DifficultySelector.transform.localScale = new Vector3(1.0f, 0.0f, 1);
            TweenScale scale = TweenScale.Begin(DifficultySelector, 0.3f, Vector3.one);
            scale.animationCurve.AddKey(0.6f, 1.5f);
            scale.animationCurve.AddKey(0.9f, 0.9f);
        }
    }

    /// <summary>
    /// Create the training button
    /// </summary>
    public void CreateTraining()
    {
        // Instantiated on the first call and only re-shown afterwards; setting Area ties the
        // button to this area.
        if (TrainingButton == null)
        {
            TrainingButton = (GameObject)GameObjectExtension.Instantiate("Macro3/TrainingButton", Vector3.zero, Quaternion.identity);
            TrainingButton.name = "TrainingButton";

            GenericTool.SetParentNGUI(TrainingButton, gameObject);

            TrainingButton.transform.position = TrainingStartPoint.transform.position;
            TrainingButton.GetComponent<AttackMyselfButton>().Area = this;
        }
        else
        {
            TrainingButton.SetActive(true);
        }

        // Same pop animation as the cost sprite, but to a final scale of 0.75.
        TrainingButton.transform.localScale = new Vector3(0.75f, 0, 1);
        TweenScale scale = TweenScale.Begin(TrainingButton, 0.3f, Vector3.one * 0.75f);
        scale.animationCurve.AddKey(0.6f, 1.5f);
        scale.animationCurve.AddKey(0.9f, 0.9f);
    }

    public void HideButtons()
    {
        TrainingButton.SetActive(false);
        CostSprite.SetActive(false);
    }

    /// <summary>
    /// Get a tileMacro HUD with the tile pose number
    /// </summary>
    /// <param name="index">Tile pose number</param>
    public TileMacro GetTileMacro(int index)
    {
        // Linear search by the tile's Index, not its list position; returns null when no tile has
        // that index.
        foreach (TileMacro tile in Tiles)
        {
            if (tile.Index == index)
                return tile;
        }

        return null;
    }

    /// <summary>
    /// Unlock tiles from other areas
    /// </summary>
    public void UnlockTiles(IEnumerable<int> tileUnlocked)
    {
        foreach (int tile in tileUnlocked)
        {
            // Tiles are resolved through MacroLevelCommon by area id and index rather than from
            // this area's Tiles list. Indices with no tile are skipped and not recorded.
            TileMacro tileRef = MacroLevelCommon.Instance.GetTile(AreaId, tile);
            if (tileRef == null)
            {
                continue;
            }

            tileRef.Unlock();

            // Keeps UnlockedTiles free of duplicates when the same index is unlocked twice.
            if (!UnlockedTiles.Contains(tile))
            {
                UnlockedTiles.Add(tile);
            }
        }
    }

    /// <summary>
    /// Compute the cost of the current map
    /// </summary>
    public void ComputeMapCost(int costToAdd)
    {
        // Starts from the extra cost and adds each placed item's cost, so empty tiles add nothing.
        // Example: costToAdd 3 with items costing 4 and 5 gives 12.
        CurrentCost = costToAdd;

        // Compute the total cost of the map
        foreach (TileMacro tile in Tiles)
        {
            if (tile == null)
            {
                continue;
            }
            GameObject tileGameOject = tile.GetTileItem();
            TileItem tileItem = null;

            if (tileGameOject != null)
            {
                tileItem = tileGameOject.GetComponent<TileItem>();
                CurrentCost += tileItem.ItemInfos.GetCost();
            }
        }
    }

    public void UpdateCost(int costToAdd = 0)
    {
        // The cost is recomputed even when there is no cost sprite to refresh.
        ComputeMapCost(costToAdd);

        Transform costSpriteArea = transform.Find("CostSpriteArea");
        if (costSpriteArea == null)
            return;

        CostSprite costSprite = costSpriteArea.GetComponent<CostSprite>();

        UILabel label = costSprite.transform.Find("LabelCost").GetComponent<UILabel>();

        label.text = CurrentCost.ToString();

        UILabel labelCostMax = costSprite.transform.Find("LabelCostMax").GetComponent<UILabel>();

        labelCostMax.text = LevelCreation.Instance.CostMax.ToString();

        // Over the limit the number turns red: with CostMax 10, a cost of 12 shows red and 10
        // shows white, matching IsCostValid.
        if (CurrentCost > LevelCreation.Instance.CostMax)
        {
            label.color = Color.red;
        }
        else
        {
            label.color = Color.white;
        }
    }

    /// <summary>
    /// The cost of the map can't exceed CostMax
    /// </summary>
    public bool IsCostValid()
    {
        return CurrentCost <= LevelCreation.Instance.CostMax;
    }

    /// <summary>
    /// Return the position of the Center object
    /// </summary>
    public Vector3 GetCenterArea()
    {
        return transform.Find("Center").position;
    }

    /// <summary>
    /// Return the local position of the Center object
    /// </summary>
    public Vector3 GetCenterAreaLocal()
    {
        return transform.Find("Center").localPosition;
    }

    /// <summary>
    /// Return the first position : Area/Points/Point_Start
    /// </summary>
    public GameObject GetStartPoint()
    {
        // When a child is missing, it logs an error and falls back to the area object or the
        // Points object, so a non-null object is returned either way.
        Transform points = transform.Find("Points");
        if (points == null)
        {
            Logger.LogError("Can't find Points on area : " + name);
            return gameObject;
        }

        Transform startPos = points.Find("Point_Start");
        if (startPos == null)
        {
            Logger.LogError("Can't find Point_Start on area : " + name);
            return points.gameObject;
        }

        return startPos.gameObject;
    }

    /// <summary>
    /// Return the horizontal direction of the area, from tile 0 towards tile 9
    /// </summary>
    public float GetDirection()
    {
        // Compares the x positions of tiles 0 and 9: tile 0 at x 5 and tile 9 at x 2 gives -1;
        // otherwise, including equal x, it gives 1.
        GameObject start = GetTileMacro(9).gameObject;
        Vector3 startPos = GetTileMacro(0).transform.position;
        Vector3 endPos = start.transform.position;

        if (startPos.x > endPos.x)
            return -1;

        return 1;
    }
}
