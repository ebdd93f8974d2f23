/*
 * Category tab button for the achievement grid. It shows an indicator when its category has
 * unlocked entries, and it asks the grid to switch categories when pressed.
 */
using UnityEngine;
public class SuccesCatergoryButton : MonoBehaviour
{
    public SuccesCat Category;
    public SuccesGridManager Grid;
    public UISprite IconSprite;
    public UISprite IconSpriteBorder;
    public UISprite Thumbnail;
    public UISprite Outline;
    public UISprite ProgressBar_BG;
    public UISprite ProgressBar_FG;
    public SuccesCatergoryButton other_1;
    public SuccesCatergoryButton other_2;
    public GameObject UnlockedItemIndicator;

    bool m_isActive;

    public void OnEnable()
    {
        VerifyUnlockedAchievments();
    }
    public void VerifyUnlockedAchievments()
    {
        // Skips the refresh when no manager instance exists yet.
        if (SuccesManager.Instance != null)
            UnlockedItemIndicator.SetActive(SuccesManager.Instance.HasUnlockedInCategory(Category));
    }
    public void OnPress(bool pressed)
    {
        // Pressing the category that is already shown does nothing.
        if(pressed && !m_isActive)
        {
            AudioController.Play("Gui_TechTree_Slot_Focus");
            Grid.ShowCategory(Category);            
        }
    }
    public void SetActive(bool active)
    {
        m_isActive = active;
        // The higher depths draw the active tab's sprites above those of the other tabs.
        IconSprite.depth = active ? 1020 : 998;
        IconSpriteBorder.depth = active ? 1021 : 999;
        Thumbnail.depth = active ? 1003 : 96;
        Outline.depth = active ? 1002 : 94;
        ProgressBar_BG.depth = active ? 1010 : 150;
        ProgressBar_FG.depth = active ? 1012 : 153;
    }
}
