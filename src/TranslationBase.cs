/*
 * Persistent singleton that holds one encyclopedia per language plus the current and previous
 * selections. Awake keeps only one copy of the tagged object alive across scenes and selects the
 * language saved in PlayerPrefs. GetTranslationFor delegates to the current encyclopedia.
 * GetEncyclopedia resolves a language code with fallbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logger = DebugLogger.Logger;

public class TranslationBase : MonoBehaviour
{
    private static TranslationBase m_instance;
    [SerializeField]
	public List<Encyclopedia> Encyclopedias;
    public string[] LangageUsed = new string[] { "FR", "EN", "IT", "SP", "GE", "CH", "JP", "RU", "PT" };
    public Encyclopedia current;
    public Encyclopedia previous;

    public string FilePath;

    public static TranslationBase Instance
    {
        get
        {
            return m_instance;
        }
    }

    public void Awake()
    {
        GameObject[] objects = GameObject.FindGameObjectsWithTag("LocalisationPrefab");
        // When this object carries the tag itself, the first copy counts one, and a later
        // duplicate counts two and destroys itself before taking over the instance.
        if (objects.Length > 1)
        {
            UnityEngine.Object.Destroy(gameObject);
            return;
        }
        m_instance = this;

        DontDestroyOnLoad(gameObject);

        // When no language has been saved, the lookup relies on GetEncyclopedia's fallbacks to
        // pick one.
        ChangeLangage(PlayerPrefs.GetString("Lang"));
        // Makes previous match current at startup, because ChangeLangage has just stored the prior
        // selection there.
        previous = current;
    }

    void OnLevelWasLoaded(int levelID)
    {
    }

    public void NotifyLabelLangageChanged()
    {
    }

    
    public void ChangeLangage(string extention)
    {
        // Keeps the outgoing selection before replacing it.
        previous = current;
        current = GetEncyclopedia(extention);
        NotifyLabelLangageChanged();
    }


    public string GetTranslationFor(string txtToTranslate)
    {
        return current.GetTranslationFor(txtToTranslate);
    }

    public Encyclopedia GetEncyclopedia(string lang)
    {
        foreach (Encyclopedia encyclopedia in Encyclopedias)
        {
            // The comparison ignores case, so "en" matches an encyclopedia tagged "EN".
            if (string.Compare(lang, encyclopedia.Langage, true) == 0)
            {
                return encyclopedia;
            }
        }
        // An unknown code is retried with the shop's language extension. Only when "EN" itself is
        // missing does it log and return the first encyclopedia, which ends the retrying.
        if (string.Compare(lang, "EN", true) == 0)
        {
            Logger.LogError("Translation must have an English Version");
            return Encyclopedias[0];
        }
        return GetEncyclopedia(GameTools.GetLangExtensionShop());
    }

   
    public void AddEncyclopedia(string extention)
    {
        Encyclopedias.Add(new Encyclopedia(extention));
    }

    /// <summary>
    /// Applies the rename to every language so that page names stay aligned across encyclopedias.
    /// </summary>
    public void RenamePage(string oldName, string pageName)
    {
        foreach (Encyclopedia encyclopedia in Encyclopedias)
        {
            encyclopedia.RenamePage(oldName, pageName);
        }
    }

    /// <summary>
    /// Creates the list when it is null, so AddEncyclopedia and RenamePage have something to work
    /// on.
    /// </summary>
    public void CheckValidity()
    {
        if (Encyclopedias == null)
        {
            Encyclopedias = new List<Encyclopedia>();
        }
    }
}
