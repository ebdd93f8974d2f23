/*
 * One module entry in the boss inventory list. Initialise wraps a ModuleInfo in an
 * EquipedModuleInfo, which is reused across calls, and sets the sprite and the upgrade field; a
 * negative field shows the module as locked. A click marks it in EquipeModuleButton, outlines it,
 * shows the upgrade choices and asks the parent BossInventory to center it. The alpha fields hold
 * its fade state as the entry moves in and out of the scroll panel.
 */
using UnityEngine;

public class ModuleSelector : MonoBehaviour, ICustomDraggable
{
    #region Public members

    public UISprite Sprite;
    public ModuleUpgradeRoot UpgradeRoot;
    /// <summary>
    /// Upper bound for the entry's alpha; locked modules get a lower cap, and InBorder clamps to
    /// it.
    /// </summary>
    private float m_maxAplha = 1f;
    public EquipeModuleButton EquipeButton;
    public GameObject EquipedSign;
    public GameObject Outline;

    #endregion

    #region Private members

    /// <summary>
    /// A null value means no fade is in progress; InPanelAction stores the start time and start
    /// alpha when it begins one.
    /// </summary>
    float? m_lastTime = null;
    float startAlpha = 0f;
    float timeEllapsed = 0f;

    private EquipedModuleInfo m_info;
    private float m_curentAlpha = 0f;

    #endregion

    #region Public API

    public void Initialise(ModuleInfo info, int upgradeField)
    {
        Outline.SetActive(false);

        // A null info only hides the outline and leaves m_info as it was.
        if (info == null)
            return;

        if (m_info==null)
        {
            m_info = new EquipedModuleInfo();
        }

        m_info.Info = info;
        Sprite.spriteName = m_info.GetSpriteName();
        // The upgrade field is written onto the shared ModuleInfo, where
        // EquipeModuleButton.NeedRefresh reads it as UpgradeField.
        m_info.Info.UpgradeField = upgradeField;
        CheckUnlockedModule(upgradeField);
    }

    public void CheckUnlockedModule(int upgradeField)
    {
        if (upgradeField < 0)
        {
            // Locked modules get a grey tint and a lower alpha cap; unlocked ones are white with a
            // cap of 1.
            m_maxAplha = 0.78431374f;
            float a = 0.39215687f;
            Sprite.color = new Color(a, a, a, 0);
        }
        else
        {
            Sprite.color = Color.white;
            m_maxAplha = 1f;
        }

        Sprite.alpha = m_maxAplha;
    }

    public void OutOfPanelAction()
    {
        m_curentAlpha = 0;
    }

    public bool IsHided()
    {
        return m_curentAlpha == 0;
    }

    public void InPanelAction()
    {
        if (m_lastTime == null)
        {
            m_lastTime = Time.realtimeSinceStartup;
            startAlpha = m_curentAlpha;
            timeEllapsed = 0f;
        }

        float deltaTime = Time.realtimeSinceStartup - m_lastTime.Value;
    }

    /// <summary>
    /// Moves alpha linearly from startAlpha toward the target. For example, with start 0, target 1,
    /// a total of 0.5 s and a 0.1 s step, alpha rises by 0.2. Once the elapsed time passes the
    /// total, m_lastTime is cleared so a new fade can start.
    /// </summary>
    void UpdateAlpha(float targetValue,float deltaTime,float totalTime) {
        m_curentAlpha += (targetValue - startAlpha) * deltaTime / totalTime;
        timeEllapsed += deltaTime;
        if (timeEllapsed > totalTime)
        {
            m_lastTime = null;
        }

        Sprite.alpha = m_curentAlpha;
    }

    public void OnHorizontalScroll()
    {
    }

    public void OnVerticalScroll()
    {
    }

    public void OnSingleClick()
    {
        TutoMacroManager.WaitPlayerInput = false;
        AudioController.Play("Gui_Click_Gen");
        OnSelection();
    }

    public void OnSelection()
    {
        EquipeButton.SetCurrentSelector(this);
        Outline.SetActive(true);
        UpgradeRoot.SetEnable(m_info.Info.HasUpgrade, true);

        if(m_info.Info.HasUpgrade)
            UpgradeRoot.RedrawUpgrade(m_info);
        // Any exception from centering is swallowed, so the selection above stays in place even
        // without a BossInventory parent.
        try
        {
            GetComponentInParent<BossInventory>().CenterModule(this);
        }
        catch (System.Exception)
        {
        }
    }

    public void InBorder(float borderRatio)
    {
        // For example, a ratio of 0.9 with a cap of 0.78 gives 0.78; only the stored value
        // changes, not Sprite.alpha.
        m_curentAlpha = Mathf.Clamp(borderRatio, 0, m_maxAplha);
    }

    public void NewFadeFinished()
    {
        // The child "SpriteNew" is hidden by scaling it to zero and stopping its tween.
        transform.FindChild("SpriteNew").transform.localScale = Vector3.zero;
        transform.FindChild("SpriteNew").GetComponent<TweenScale>().enabled = false;
    }

    public void NeedUpdate()
    { }

    #endregion

    public string GetModuleName()
    {
        return m_info.Info.Name;
    }

    public EquipedModuleInfo GetEquipedInfo()
    {
        return m_info;
    }
}
