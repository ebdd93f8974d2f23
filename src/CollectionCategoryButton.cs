/*
 * A category tab in the collection grid. Pressing it shows its category in the grid and plays a
 * sound. VerifyUnlockedCollection shows a marker when the category has pending cards and sets the
 * progress bar to the unlocked ratio. SetActive raises or lowers sprite depths. On enable, a
 * coroutine waits for the player and tints two sprites with the player colour.
 */
using System.Collections;
using UnityEngine;

public class CollectionCategoryButton : MonoBehaviour
{
    public CollectionCategory Category;
    public GridCollection Grid;
    public UISprite Thumbnail,
                     Deco1,
                     Deco2,
                     DecoCenter,
		             DecoPastille,
                     Outline;

    public UISlider progressBar;
    public GameObject UnlockedItemIndicator;
    public float FillingRatio;

    public void OnEnable()
    {
        StartCoroutine(SetPastilleColor());
    }

    IEnumerator SetPastilleColor()
    {
        while(GameTools.Player == null)
        {
            yield return new WaitForSeconds(0.5f);
        }
        DecoPastille.color = GameTools.PlayerColor;
        Deco2.color = GameTools.PlayerColor;
    }

    public void OnPress(bool pressed)
    {
        // Acts on press-down only; the release call returns without doing anything.
        if (!pressed)
        {
            return;
        }
        Grid.ShowCategory(Category);
		AudioController.Play("Gui_TechTree_Slot_Focus");
    }

    public void VerifyUnlockedCollection()
    {
        UnlockedItemIndicator.SetActive(CollectionManager.HasJustUnlockedCard(Category));
        UpdateProgress();
    }

    public void UpdateProgress()
    {
        FillingRatio = CollectionManager.GetFillingRatio(Category);
        progressBar.value = FillingRatio;
    }

    public void SetActive(bool active)
    {
        // Active depths (602–609) place every sprite of the tab above the inactive range (92–97),
        // keeping the sprites' order relative to each other.
        Thumbnail.depth = active ? 604 : 93;
        Deco1.depth = active ? 605 : 95;
        Deco2.depth = active ? 605 : 95;
        DecoCenter.depth = active ? 608 : 96;
        DecoPastille.depth = active ? 609 : 97;
        Outline.depth = active ? 602 : 92;
    }
}
