/*
 * Handles a stack of coins on a map tile that the player collects by clicking. Start shows only
 * the first PiecesCount sprites, sets a random tilt for the click animation and sets the draw
 * depth. OnClick plays the animation, reports the collection, requests the pieces over the network
 * and runs the money coroutine. The static s_playingAnimationCount lets the first concurrent
 * collection claim MenusManager.IsUsed and the last one release it. Initialize resets that
 * counter.
 */
using UnityEngine;
using System.Collections;

public class PillagingPieceMacro : MonoBehaviour
{
    /// <summary>
    /// While true, every piece ignores clicks.
    /// </summary>
    public static bool LockCollecting = false;
    private static int s_playingAnimationCount;

    public UISprite[] Visuals;

    [HideInInspector]
    public int PiecesCount;
    [HideInInspector]
    public int CircleIndex;
    [HideInInspector]
    public AreaBehavior Area;
    [HideInInspector]
    public int TileID;

    [HideInInspector]
    public int AdditionalDepth;

    public SpriteAnimable SpriteAnimable;

    public static void Initialize()
    {
        s_playingAnimationCount = 0;
    }

    void Start()
    {
        int i = 0;
        //On n'active comme pièce que celles étant nécessaire (à affichage de base)
        foreach (UISprite visual in Visuals)
        {
            visual.enabled = i < PiecesCount;
            ++i;
        }

        //Rotation random
        float angle = Random.Range(-15, 15);
        //Evite un angle proche de 0
        if (Mathf.Abs(angle) < 5)
            angle = Mathf.Sign(angle) * 5;

        // A single piece uses the Click1 animation. Larger stacks tilt their top visible piece in
        // Click0.
        if (PiecesCount == 1)
            SpriteAnimable.GetAnimation("Click1").GetAnimablePart(Visuals[0].gameObject).Angle.Amplitude = angle;
        else
            SpriteAnimable.GetAnimation("Click0").GetAnimablePart(Visuals[PiecesCount -1].gameObject).Angle.Amplitude = angle;

        if (PiecesCount == 2)
            SpriteAnimable.GetAnimation("Click0").AnimDuration = 0.7f;
        else if (PiecesCount == 3)
            SpriteAnimable.GetAnimation("Click0").AnimDuration = 0.75f;

        SetDepth();
    }

    void SetDepth()
    {
        if (Area == null)
            return;

        TileMacro tile = Area.GetTileMacro(TileID);
        int tileDepth = -(int)tile.transform.localPosition.y;
        // This uses the same area and tile depth base as placed items, plus AdditionalDepth. Each
        // later visual gets one more depth, so the stack draws in order.
        int pieceDepthModifier = (-(int)Area.transform.localPosition.y) + tileDepth + 4096 + AdditionalDepth;
        int i = 0;

        foreach (UISprite visual in Visuals)
        {
            visual.depth = pieceDepthModifier + i;
            ++i;
        }
    }

    public void OnClick()
    {
        if (LockCollecting)
            return;

        if (LevelCreation.Instance == null)
            return;

        // Only the first collection in flight claims the menus, and it gives up when they are
        // already in use.
        if (s_playingAnimationCount == 0)
        {
            if (MenusManager.Instance.IsUsed)
                return;
            MenusManager.Instance.IsUsed = true;
        }

        AudioController.Play("Gui_Macro_Pickup_GoldCoin");
        ++s_playingAnimationCount;

        Analytics.Instance.CollectCoins(Area.AreaId, Area.SubId, Area.OrderId);
        NetworkWrapper.Instance.GetMyPieces(Area.AreaId, CircleIndex);

        if (PiecesCount == 1)
            SpriteAnimable.PlayAnimation("Click1");
        else
            SpriteAnimable.PlayAnimation("Click0");

        // When the tile holds an item, that item respawns and the money is delayed 1.4 seconds
        // instead of 0.8.
        if (Area.GetTileMacro(TileID) != null && Area.GetTileMacro(TileID).GetTileItem() != null)
        {
            LevelCreation.TileItemRespawn(Area.GetTileMacro(TileID).GetTileItem(), 1f);
            // The coroutine runs on LevelCreation so it continues after this object is destroyed
            // 1.25 seconds later, and still decrements the counter.
            LevelCreation.Instance.StartCoroutine(GetPillagingPiecesAnimation(PiecesCount, 1.4f));
        }
        else
            LevelCreation.Instance.StartCoroutine(GetPillagingPiecesAnimation(PiecesCount, 0.8f));

        // The collider is disabled so the same piece cannot be clicked twice.
        collider.enabled = false;

        Destroy(gameObject, 1.25f);

        SuccesManager.Instance.AddVarData("AP025", PiecesCount);

        DailyQuestSingleton.Instance.PushDailyQuest("M2025", PiecesCount);
    }

    /// <summary>
    /// Fades the children of the first child, adding delta to each successive duration. sideUp sets
    /// whether the fade starts from the first child or the last.
    /// </summary>
    public void TweenAlphaInChildren(float duration, float alpha, bool sideUp = true, float delta = 0)
    {
        Transform group = transform.GetChild(0); 
        float factor = 0;

        if (sideUp)
        {
            foreach (Transform child in group)
            {
                TweenAlpha.Begin(child.gameObject, duration + factor, alpha);
                factor += delta;
            }
        }
        else
        {
            for (int i = group.transform.childCount - 1; i >= 0; --i)
            {
                TweenAlpha.Begin(group.transform.GetChild(i).gameObject, duration + factor, alpha);
                factor += delta;
            }
        }
    }

    private IEnumerator GetPillagingPiecesAnimation(int piecesCount, float delay = 0)
    {
        // The counter drops only after the money animation finishes. Reaching zero frees the
        // menus.
        yield return LevelCreation.Instance.StartCoroutine(LevelCreation.Instance.AddPlayerMoney(piecesCount, 0, delay, true));

        --s_playingAnimationCount;
        if (s_playingAnimationCount == 0)
            MenusManager.Instance.IsUsed = false;
    }
}
