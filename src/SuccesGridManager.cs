/*
 * Switches the achievement grid to a single category by highlighting that category's button and
 * showing only its enabled containers. It then lays the grid out again.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuccesGridManager : MonoBehaviour
{
    public List<SuccessUIContainer> Containers;
    public SuccesCatergoryButton AttBtn;
    public SuccesCatergoryButton DefBtn;
    public SuccesCatergoryButton ProBtn;

    public void ShowCategory(SuccesCat category)
    {
        UIDraggablePanel panel = gameObject.GetComponentInParent<UIDraggablePanel>();

        // The method does nothing unless a draggable panel is among the parents.
        if (panel == null)
            return;

        AttBtn.SetActive(category == SuccesCat.Attack);
        DefBtn.SetActive(category == SuccesCat.Defence);
        ProBtn.SetActive(category == SuccesCat.Progress);

        foreach (var container in Containers)
        {
            container.gameObject.SetActive(container.SuccesComponent.Category == category && !container.SuccesComponent.IsDisable);
        }

        // The grid is repositioned first, and the panel is then scrolled back to its start over
        // the new layout.
        GetComponent<UIGrid>().repositionNow = true;
        panel.ResetPosition();
    }
    public void VerifyUnlockedAchievment()
    {
        AttBtn.VerifyUnlockedAchievments();
        DefBtn.VerifyUnlockedAchievments();
        ProBtn.VerifyUnlockedAchievments();
    }
}
