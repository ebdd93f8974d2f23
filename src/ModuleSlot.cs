/*
 * One equipment slot on the boss for a single ModuleType, holding the equipped EquipedModuleInfo.
 * A click makes it the edited slot of EquipeModuleButton, outlines it, configures the upgrade root
 * and refills the BossInventory for its type, passing along the linked SameTypeSlot. ChangeModule
 * and SetModule store new info and redraw the slot. An empty slot shows DefaultModuleName with a
 * transparent button color. NeedRefreshAction reports changes to whoever assigned it.
 */
using UnityEngine;

public class ModuleSlot : MonoBehaviour
{
    #region MembersPublics

    /// <summary>
    /// Receives the slot's current module info after a change or a click on an upgradable module.
    /// </summary>
    public delegate void OnNeedRefresh(EquipedModuleInfo slot);

    public ModuleType ModuleType;
    public BossInventory Inventory;
    public GameObject UpgradeRoot;
    public UISprite Visual;
    public ModuleSlot SameTypeSlot;
    public GameObject Outline;
    public UISprite UpgradeSprite;
    public EquipeModuleButton EquipeButton;
    public string DefaultModuleName;
    public OnNeedRefresh NeedRefreshAction;

    #endregion

    #region Members priveś

    private bool m_outlined;

    private EquipedModuleInfo m_currentModuleInfo;

    #endregion

    #region Unity

    /// <summary>
    /// Makes sure the outline starts hidden.
    /// </summary>
    public void Awake()
    {
        Outlined = false;
    }

    #endregion

    public void OnOpening()
    {
        Outlined = false;
        // Shows the default sprite but keeps the stored module info.
        ForceVisual(DefaultModuleName);
    }

    public bool Outlined
    {
        get { return m_outlined; }
        // The setter keeps the Outline object's active state in step with the flag.
        set
        {
            m_outlined = value;
            Outline.SetActive(m_outlined);
        }
    }

    public void OnClic()
    {
        AudioController.Play("Gui_TechTree_Slot_Focus");
        TutoMacroManager.WaitPlayerInput = false;
        EquipeButton.SetEditedSlot(this);
        Outlined = true;
        // Upgrade buttons are enabled only when the slot holds a module that has upgrades.
        UpgradeRoot.GetComponent<ModuleUpgradeRoot>().SetEnable(m_currentModuleInfo != null && m_currentModuleInfo.Info.HasUpgrade);
        // CurrentInfo is set directly here, without SetCurrentSelector, and may be null for an
        // empty slot.
        EquipeButton.CurrentInfo = m_currentModuleInfo;
        Inventory.ResetCategory(ModuleType, m_currentModuleInfo);
        Inventory.FillInventory(ModuleType, m_currentModuleInfo, SameTypeSlot);

        if (m_currentModuleInfo != null && m_currentModuleInfo.Info.HasUpgrade)
        {
            // The delegate is called without a null check here and in the EquipedModuleInfo
            // overload, so it must be assigned before those run.
            NeedRefreshAction(m_currentModuleInfo);
        }
    }

    public void ChangeModule(ModuleInfo info)
    {
        // The Inventory turns the plain ModuleInfo into the equipped info for this slot's type.
        m_currentModuleInfo = Inventory.GetEquipedInfo(info,ModuleType);
        RefreshVisual();
        if (NeedRefreshAction != null)
        {
            NeedRefreshAction(m_currentModuleInfo);
        }
    }

    public void ChangeModule(EquipedModuleInfo info)
    {
        m_currentModuleInfo = info;
        RefreshVisual();
        NeedRefreshAction(m_currentModuleInfo);
    }

    /// <summary>
    /// Unlike RefreshVisual, this neither refills the inventory nor calls NeedRefreshAction, and
    /// when empty it also hides the upgrade badge.
    /// </summary>
    public void SetModule(EquipedModuleInfo info)
    {
        m_currentModuleInfo = info;
        if (m_currentModuleInfo == null)
        {
            Visual.alpha = 1;
            Visual.spriteName = DefaultModuleName;
            // A fully transparent default color hides the button tint while the slot shows its
            // default sprite.
            GetComponent<UIButton>().defaultColor = new Color(1, 1, 1, 0);

            if (UpgradeSprite != null)
            {
                UpgradeSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            GetComponent<UIButton>().defaultColor = Color.white;
            Visual.alpha = 1;
            SetUpgradePastille(info);
            Visual.spriteName = m_currentModuleInfo.GetSpriteName();
        }
    }

    /// <summary>
    /// Maps UpgradeA, B and C to their badge sprites. Any other non-Basic value shows the badge
    /// with its previous sprite name. UpgradeSprite is optional and every branch checks it for
    /// null.
    /// </summary>
    private void SetUpgradePastille(EquipedModuleInfo info)
    {
        if (info.Upgrade != BossMonoBehavior.BossPartCannonType.Basic)
        {
            if (UpgradeSprite != null)
            {
                UpgradeSprite.gameObject.SetActive(true);

                if (info.Upgrade == BossMonoBehavior.BossPartCannonType.UpgradeA)
                {
                    UpgradeSprite.spriteName = "Upgrade_A";
                }
                if (info.Upgrade == BossMonoBehavior.BossPartCannonType.UpgradeB)
                {
                    UpgradeSprite.spriteName = "Upgrade_B";
                }
                if (info.Upgrade == BossMonoBehavior.BossPartCannonType.UpgradeC)
                {
                    UpgradeSprite.spriteName = "Upgrade_C";
                }
            }
        }
        else if (UpgradeSprite != null)
        {
            UpgradeSprite.gameObject.SetActive(false);
        }
    }

    public void RefreshVisual()
    {
        if (m_currentModuleInfo == null)
        {
            Visual.alpha = 1;
            Visual.spriteName = DefaultModuleName;
            GetComponent<UIButton>().defaultColor = new Color(1, 1, 1, 0);
        }
        else
        {
            GetComponent<UIButton>().defaultColor = Color.white;
            Visual.alpha = 1;
            Visual.spriteName = m_currentModuleInfo.GetSpriteName();
            // The inventory for this type is refilled whenever a module is shown.
            Inventory.FillInventory(ModuleType, m_currentModuleInfo, SameTypeSlot);
            SetUpgradePastille(m_currentModuleInfo);
        }
    }

    /// <summary>
    /// Shows the given sprite regardless of the stored module info.
    /// </summary>
    public void ForceVisual(string name)
    {
        GetComponent<UIButton>().defaultColor = Color.white;
        Visual.alpha = 1;
        Visual.spriteName = name;
        
    }


    public bool HasInfo()
    {
        return m_currentModuleInfo != null;
    }

    public string GetInfoPrefabName()
    {
        // Requires a module in the slot; check HasInfo first.
        return m_currentModuleInfo.Info.Name;
    }

    public EquipedModuleInfo GetInfo()
    {
        return m_currentModuleInfo;
    }
}
