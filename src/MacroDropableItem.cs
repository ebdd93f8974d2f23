/*
 * Handles an item placed on a macro map tile that the player can pick up and drop again. Setting
 * IsDragging to true normally swaps this object for a fresh UI copy under the pointer and destroys
 * it. If a second touch is down, this object is dragged in place instead: each frame Update
 * follows the pointer and highlights the tile underneath, and on release EndDragging either
 * attaches the item to that tile or destroys it. m_tile is shared by UpdateCurrentTile, SetDrag,
 * EndDragging and SetDepth as the current target tile.
 */
using UnityEngine;

public class MacroDropableItem : TileItem
{
    public GameObject Smoke1;
    public GameObject Smoke2;
    public GameObject Smoke3;
    public GameObject Visual;

    private bool m_isDragging;

    public bool IsDragging
    {
        get { return m_isDragging; }

        set
        {
            //Si on est en train de cliquer et auparavant on ne l'était pas
            if (value && !m_isDragging)
            {
                // This object is registered first. StartDragging may then register a UI copy in
                // its place.
                LevelCreation.Instance.StartDragging(gameObject);

                StartDragging();
            }

            m_isDragging = value;
        }
    }

    private TileMacro m_tile;
    private AreaBehavior m_area;

    void OnAwake()
    {
        Visual.transform.localScale *= ItemInfos.OnMapScale;
    }

    //Pour parer le problème de dépiotage/repiotage de famille
    public void SetDirection(float duration=0)
    {
        AreaBehavior area = transform.parent.GetComponent<TileMacro>().GetArea();

        // The x scale is multiplied by the area direction to mirror the item, and Mathf.Abs keeps
        // its sign from depending on an earlier flip. For example, a direction of -1 and an
        // OnMapScale of 0.5 give (-0.5, 0.5, 0.5).
        Visual.transform.localScale = new Vector3(area.GetDirection() * Mathf.Abs(ItemInfos.OnMapScale), ItemInfos.OnMapScale, ItemInfos.OnMapScale);//Sinon double dépioté profondeur est mauvaise
        Vector3 position = new Vector3(area.GetDirection() * ItemInfos.PositionOffset.x, ItemInfos.PositionOffset.y, ItemInfos.PositionOffset.z);
        TweenPosition.Begin(gameObject, duration, position);

        // The scale tween's target is updated too, so replaying it ends at the same mirrored scale
        // rather than the previous orientation.
        if(Visual.GetComponent<TweenScale>() != null)
            Visual.GetComponent<TweenScale>().to = new Vector3(area.GetDirection() * Mathf.Abs(ItemInfos.OnMapScale), ItemInfos.OnMapScale, ItemInfos.OnMapScale);
    }

    static public float[] Angles = new float[] { 30f,90f,150f,210f,270f,-30f};

    void Update()
    {
        if (!IsDragging || LevelCreation.Instance.BlockMapModification)
            return;

        UpdateCurrentTile();

        if (!InputsManager.Instance.InputScreen0.IsDown)
            EndDragging();
    }

    void UpdateCurrentTile()
    {
        TileMacro tile = null;

        Ray ray = Camera.main.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position);

        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            // The item is raised 0.1 above the hit point so it stays above the surface it was cast
            // onto.
            transform.position = hit.point + 0.1f * Vector3.up;

            tile = hit.collider.gameObject.GetComponent<TileMacro>();

            // A locked tile counts as no target, so it is never highlighted or dropped onto.
            if (tile != null && tile.Locked)
                tile = null;
        }

        else
        {
            // When nothing is hit, the previous target loses its highlight and the item is
            // projected onto the z = 0 plane instead. Both tile and m_tile end up null, so the
            // highlight block below does nothing.
            if (m_tile != null)
                TweenColor.Begin(m_tile.gameObject, 0.5f, TileMacro.DefaultColor);

            m_tile = null;

            SetPosition();
        }

        // Colour tweens restart only when the target changes, not on every frame the pointer stays
        // on the same tile.
        if (m_tile != tile)
        {
            if (tile != null)
                TweenColor.Begin(tile.gameObject, 0.5f, GameTools.Player.Color);

            if (m_tile != null)
                TweenColor.Begin(m_tile.gameObject, 0.5f, TileMacro.DefaultColor);
        }

        m_tile = tile;
    }

    public void SetPosition()
    {
        SetPosition (Vector2.zero);
    }

    public void SetPosition(Vector2 offset)
    {
        Ray ray = Camera.main.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position + offset);
        // The plane has normal (0, 0, 1) through the origin. If the ray runs parallel to it,
        // Raycast fails and the position is left unchanged.
        Plane plane = new Plane(new Vector3(0, 0, 1), 0);

        float enter;

        if (plane.Raycast(ray, out enter))
            transform.position = ray.origin + enter * ray.direction + 0.1f * Vector3.up;
    }

    public void SetSmoke(bool randomSmoke = false)
    {
        // The smoke sprites are set below the visual's depth, in order from 1 to 3 below, so they
        // draw behind it.
        int depth = Visual.GetComponent<UISprite>().depth;

        Smoke1.SetActive(true);
        Smoke2.SetActive(true);
        Smoke3.SetActive(true);

        if (randomSmoke)
        {
            //RandomTimingSmoke
            float r = Random.Range(0f, 1f);
            // Smoke1 and Smoke2 share one random phase so they animate together. Smoke3 keeps its
            // own timing but gets the same random scale.
            Smoke1.GetComponent<TweenAlpha>().tweenFactor = r;
            Smoke1.GetComponent<TweenPosition>().tweenFactor = r;
            Smoke2.GetComponent<TweenAlpha>().tweenFactor = r;
            Smoke2.GetComponent<TweenPosition>().tweenFactor = r;

            //RandomScaleSmoke
            r = Random.Range(1.3f, 1.7f);
            Smoke1.transform.localScale = Vector3.one * r;
            Smoke2.transform.localScale = Vector3.one * r;
            Smoke3.transform.localScale = Vector3.one * r;
        }
        Smoke1.GetComponent<UISprite>().depth = depth - 1;
        Smoke2.GetComponent<UISprite>().depth = depth - 2;
        Smoke3.GetComponent<UISprite>().depth = depth - 3;

        TweenScale ts = TweenScale.Begin(Visual, 0.2f, Visual.transform.localScale* 0.8f);
        ts.style = UITweener.Style.PingPong;
        // The colour is reset to white instantly so the red PingPong pulse always starts from
        // white.
        TweenColor.Begin(Visual, 0, new Color(1, 1, 1, 1));

        TweenColor tc = TweenColor.Begin(Visual, 0.2f, new Color(0.8f, 0.3f, 0.3f));
        tc.style = UITweener.Style.PingPong;
    }

    public void HideDestroyedItem()
    {

        // The item floats up 100 units while it and its smoke fade out over 0.5 seconds.
        TweenPosition.Begin(gameObject, 0.5f, transform.localPosition + new Vector3(0, 100, 0));

        TweenAlpha.Begin(Visual, 0.5f, 0);
        TweenAlpha.Begin(Smoke1, 0.5f, 0);
        TweenAlpha.Begin(Smoke2, 0.5f, 0);
        TweenAlpha.Begin(Smoke3, 0.5f, 0);

        // The colour tween is removed so the pulse stops writing the sprite colour while the alpha
        // fades.
        Destroy(Visual.GetComponent<TweenColor>());
    }

    /// <summary>
    /// Drops straight onto the given tile, or discards the item when tile is null, without going
    /// through the pointer raycast.
    /// </summary>
    public void SetDrag(TileMacro tile)
    {
        m_tile = tile;

        EndDragging();
    }

    public string GetName()
    {
        return GetComponentInChildren<UISprite>().spriteName;
    }

    public float CameraRatioScale = 2.0f;

    void StartDragging()
    {
        // With a second touch down, no copy is made and this object itself stays in drag mode.
        if (InputsManager.Instance.InputScreen1.IsDown)
            return;

        AudioController.Play("Gui_Macro_Undrop");

        GameObject gameObject = Instantiate(Resources.Load("Macro3/UIDropableItem"), Vector3.zero, Quaternion.identity) as GameObject;

        UISprite temporarySprite = gameObject.GetComponentInChildren<UISprite>();
        temporarySprite.spriteName = ItemInfos.TextureName;
        // The sprite is sized to its atlas sprite's inner rectangle.
        temporarySprite.width = (int)temporarySprite.GetAtlasSprite().inner.width;
        temporarySprite.height = (int)temporarySprite.GetAtlasSprite().inner.height;

        gameObject.GetComponent<UIDropableItem>().ItemInfos = ItemInfos;
        gameObject.GetComponent<UIDropableItem>().StartDragging();

        temporarySprite.transform.localPosition = new Vector3(0, 40, 0);
        // Dividing by the orthographic size keeps the copy's on-screen size tied to the camera
        // zoom. For example, 2 × 0.5 / 4 gives a scale of 0.25.
        gameObject.GetComponent<UIDropableItem>().transform.localScale = CameraRatioScale * Vector3.one * ItemInfos.OnMapScale / Camera.main.orthographicSize;

        LevelCreation.Instance.StartDragging(gameObject);

        // The area is read before DestroyImmediate, because the transform cannot be used after
        // that call. The count is decremented because the item leaves the map, and UpdateCost
        // refreshes the area's cost.
        AreaBehavior area = transform.parent.GetComponent<TileMacro>().GetArea();
        ItemInfos.CurrentCount--;
        DestroyImmediate(this.gameObject);

        area.UpdateCost(0);
    }

    void EndDragging()
    {
        //Si l'objet doit être droppé
        IsDragging = false;

        UISprite sprite = GetComponentInChildren<UISprite>();
        // The sprite is put at a fixed depth of 14 before the outcome is decided.
        sprite.depth = 14;

        // The item is kept only when it targets a tile and the area cost is valid. Every other
        // case destroys it.
        bool destroy = true;

        //Si celui cible une case
        if (m_tile != null)
        {
            TileMacro tm = m_tile.GetComponent<TileMacro>();

            TweenColor.Begin(m_tile.gameObject, 0.5f, TileMacro.DefaultColor);

            AreaBehavior area = tm.GetArea();

            //Si il y a assez d'argent pour l'acheter
            if (area.IsCostValid())
            {
                // Dropping onto an occupied tile decrements the previous item's count and destroys
                // the tile's first child. This happens before this object is reparented there.
                if (tm.GetTileItem() != null)
                    tm.GetTileItem().GetComponent<TileItem>().ItemInfos.CurrentCount--;
                if (tm.transform.childCount > 0)
                    Destroy(tm.transform.GetChild(0).gameObject);

                Analytics.Instance.BuildDefenseUnit(sprite.spriteName, area.AreaId, tm.Index);

                destroy = false;

                // The item is reparented to the tile, and its sprite then tweens to the tile
                // centre at map scale over 0.15 seconds.
                GenericTool.SetParentNGUI(gameObject, m_tile.gameObject);

                TweenPosition.Begin(sprite.gameObject, 0.15f, Vector3.zero);
                TweenScale.Begin(sprite.gameObject, 0.15f, Vector3.one * ItemInfos.OnMapScale);

                SetDepth();

                // Each listed item type reports its own success id. Other types report nothing.
                if (ItemInfos.MicroItem == CommonLoader.SpecialItem.Bunker)
                    SuccesManager.Instance.CallVerifySucces("AD003", 1);
                if (ItemInfos.MicroItem == CommonLoader.SpecialItem.Tank)
                    SuccesManager.Instance.CallVerifySucces("AD000", 1);
                if (ItemInfos.MicroItem == CommonLoader.SpecialItem.Canon)
                    SuccesManager.Instance.CallVerifySucces("AD001", 1);
				if (ItemInfos.MicroItem == CommonLoader.SpecialItem.Turret)
                        SuccesManager.Instance.CallVerifySucces ("AD002", 1);
                if (ItemInfos.MicroItem == CommonLoader.SpecialItem.Van)
                    SuccesManager.Instance.CallVerifySucces("AD019", 1);
                if (ItemInfos.MicroItem == CommonLoader.SpecialItem.RotoTank)
                    SuccesManager.Instance.CallVerifySucces("AD020", 1);
                if (ItemInfos.MicroItem == CommonLoader.SpecialItem.Turtle)
                    SuccesManager.Instance.CallVerifySucces("AD022", 1);

                if (LevelCreation.Instance != null)
                    MacroLevelCommon.Instance.SaveLevel(true, null);

                // Dropping onto a tile that has a pillaging piece collects that piece.
                if (tm.PillagingPiece != null)
                    tm.PillagingPiece.OnClick();

                if (area.CurrentCost >= 165)
                    DailyQuestSingleton.Instance.PushDailyQuest("M3019", 1);
            }
        }

        //Si la destruction est nécessaire
        if (destroy)
        {
            // A rejected drop, or one with no target, removes the item and its count, and saves
            // the level when LevelCreation exists.
            ItemInfos.CurrentCount--;

            Destroy(this.gameObject);

            if (LevelCreation.Instance != null)
                MacroLevelCommon.Instance.SaveLevel(true, null);

            // A different sound plays for a drop on a tile rejected by cost than for a drop on no
            // tile.
            if (m_tile != null)
                AudioController.Play("Gui_Wrong_Gen");

            else
                AudioController.Play("Gui_Remove_Unity");
        }
        else
        {
            //s'il reste on le remet à sa position horizontale
            SetDirection(0.15f);

            AudioController.Play("Gui_Drop_Unity_Gen");
        }

        // LevelCreation is told the drag ended only after every outcome above has run.
        LevelCreation.Instance.EndDragging();
    }

    public override void SetDepth()
    {
        // With no target, the parent tile is used.
        if (m_tile == null)
            m_tile = transform.parent.GetComponent<TileMacro>();

        // Depth is 4096 minus the area's y minus the tile's y, so lower tiles draw on top. For
        // example, an area y of 200 and a tile y of -50 give 3896 + 50 = 3946.
        int depthArea = -(int)m_tile.GetArea().transform.localPosition.y + 4096;
        Visual.GetComponent<UISprite>().depth = depthArea - (int)m_tile.transform.localPosition.y;
    }
}
