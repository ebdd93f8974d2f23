/*
 * Groups the three upgrade selectors of a module, redrawing or deselecting them together.
 * SetEnable turns their UIButtons on or off. On disable it also resets their visuals and shows
 * Filter over them.
 */
using UnityEngine;

public class ModuleUpgradeRoot : MonoBehaviour
{
    public ModuleUpgradeSelector Upgrade01;
    public ModuleUpgradeSelector Upgrade02;
    public ModuleUpgradeSelector Upgrade03;
    public GameObject Filter;
    public UISprite SelectionWindow;

    public void RedrawUpgrade(EquipedModuleInfo info)
    {
        Upgrade01.Redraw(info);
        Upgrade02.Redraw(info);
        Upgrade03.Redraw(info);
    }

    public void ClearAllOutlines()
    {
        Upgrade01.Deselect();
        Upgrade02.Deselect();
        Upgrade03.Deselect();
    }

    public void SetEnable(bool enable,bool forcePreview = false)
    {
        // forcePreview keeps the selection window visible while the buttons stay disabled, as
        // ModuleSelector.OnSelection uses it.
        SelectionWindow.alpha = (enable||forcePreview)?1:0;
        Filter.SetActive(!enable);

        Upgrade01.GetComponent<UIButton>().enabled = enable;
        Upgrade02.GetComponent<UIButton>().enabled = enable;
        Upgrade03.GetComponent<UIButton>().enabled = enable;
        if (!enable)
        {
            Upgrade01.VisualDisable();
            Upgrade02.VisualDisable();
            Upgrade03.VisualDisable();
        }
    }


}
