/*
 * One upgrade option toggle. Redraw shows it as on when the module's current upgrade equals
 * UpgradeIndex, and shows lock marks from the ownership array. A click resets the module to Basic
 * and deselects every option through Root. It then selects this option only if it was not selected
 * before, and reports the result to EquipButton.
 */
using UnityEngine;

public class ModuleUpgradeSelector : MonoBehaviour
{
    public EquipeModuleButton EquipButton;
    public BossMonoBehavior.BossPartCannonType UpgradeIndex;
    public ModuleUpgradeRoot Root;
    public GameObject OnButton;
    public GameObject OffButton;

    public GameObject LockInfoOn;
    public GameObject LockInfoOff;
    private EquipedModuleInfo m_info;
    private bool m_currentUpgrade;
    private bool m_isOwned;

    public void Redraw(EquipedModuleInfo info)
    {
        m_info = info;

        m_currentUpgrade = (info.Upgrade == UpgradeIndex);
        OnButton.SetActive(m_currentUpgrade);
        OffButton.SetActive(!m_currentUpgrade);
        bool[] upgraradeArray = info.Info.GetUpgradeArray();
        // The upgrade value minus one indexes the ownership array, so value 1 reads index 0; a
        // Basic index cannot be used here.
        m_isOwned = upgraradeArray[(int)UpgradeIndex-1];
        LockInfoOn.SetActive(!m_isOwned);
        LockInfoOff.SetActive(!m_isOwned);
    }

    public void OnClic()
    {
        TutoMacroManager.WaitPlayerInput = false;
        // The state is saved first because ClearAllOutlines also deselects this selector; clicking
        // an already selected option therefore ends on Basic.
        bool cache = m_currentUpgrade;
        if(m_info!=null)
        {
            m_info.Upgrade = BossMonoBehavior.BossPartCannonType.Basic;
        }
        Root.ClearAllOutlines();

        m_currentUpgrade = !cache;
        AudioController.Play("Gui_TechTree_Category_Swich");

        if (m_currentUpgrade)
        {
            // m_info must have been set by Redraw, or this throws.
            m_info.Upgrade = UpgradeIndex;
            OnButton.SetActive(true);
            OffButton.SetActive(false);
        }

        EquipButton.OnUpgradeChange(m_info.Upgrade);
    }

    public void Deselect()
    {
        m_currentUpgrade = false;
        OnButton.SetActive(false);
        OffButton.SetActive(true);
    }

    public void VisualDisable()
    {
        Deselect();
        LockInfoOff.SetActive(false);
    }
}
