/*
 * Holds one named page of definitions. Both lookups scan the list in order, return the first
 * match, and echo the input when nothing matches. The tryToDelete property is a plain counter
 * stored in m_deleteCount.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EncyclopediaPages
{
    public string PageName;
    public List<Definition> Translation;
    private int m_deleteCount;

    public EncyclopediaPages(string name)
    {
        PageName = name;
        Translation = new List<Definition>();
    }

    /// <summary>
    /// No duplicate check. With two definitions sharing a key, only the earlier one is ever
    /// returned by GetTranslationFor.
    /// </summary>
    public void Add(Definition newDef)
    {
        Definition item = newDef;
        Translation.Add(item);
    }

    public string GetTranslationFor(string txtToTranslate)
    {
        foreach (Definition definition in Translation)
        {
            if (definition.Key == txtToTranslate)
            {
                return definition.Trad;
            }
        }
        return txtToTranslate;
    }

    public string GetKeyFromText(string translatedTxt)
    {
        foreach (Definition definition in Translation)
        {
            if (definition.Trad == translatedTxt)
            {
                return definition.Key;
            }
        }
        return translatedTxt;
    }

    public int tryToDelete
    {
        get
        {
            return this.m_deleteCount;
        }
        set
        {
            this.m_deleteCount = value;
        }
    }
}
