/*
 * Holds all translation pages for one language. A lookup asks each page in list order and takes
 * the first answer that differs from the input. If no page answers, the input text comes back
 * unchanged.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Encyclopedia
{
	public string Langage;

	public List<EncyclopediaPages> Pages;

	public Encyclopedia(string extention)
	{
		Langage = extention;
		Pages = new List<EncyclopediaPages>();
	}

	public string GetTranslationFor(string txtToTranslate)
	{
        foreach (EncyclopediaPages pages in Pages)
        {
            string transaled = pages.GetTranslationFor(txtToTranslate);
            // A page signals "not found" by returning its input, so a definition whose translation
            // equals its key, such as "OK" to "OK", looks like a miss and the search goes on.
            if (transaled != txtToTranslate)
            {
                return transaled;
            }
        }
        return txtToTranslate;
    }

    public string GetKeyFromText(string TranslatedTxt)
    {
        foreach (EncyclopediaPages pages in Pages)
        {
            string translation = pages.GetKeyFromText(TranslatedTxt);
            if (translation != TranslatedTxt)
            {
                return translation;
            }
        }
        return TranslatedTxt;
    }

    public EncyclopediaPages GetPage(string name)
    {
        foreach (EncyclopediaPages pages in Pages)
        {
            if (pages.PageName == name)
            {
                return pages;
            }
        }
        return null;
    }

    /// <summary>
    /// Renames every page that has oldName, not only the first one, and does nothing when none
    /// matches.
    /// </summary>
    public void RenamePage(string oldName, string pageName)
    {
        foreach (EncyclopediaPages pages in Pages)
        {
            if (pages.PageName == oldName)
            {
                pages.PageName = pageName;
            }
        }
    }
}
