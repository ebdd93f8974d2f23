/*
 * Loads behaviour scripts from XML text resources and keeps each result in a static cache keyed by
 * its trimmed name. One XmlSerializer for ScriptAsset is built in the static constructor and used
 * for every load.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public static class ScriptAssetsManager
{
	public static XmlSerializer Serializer;

    private static Dictionary<string,ScriptAsset> m_scriptAssets;
    
    static ScriptAssetsManager()
	{
        m_scriptAssets = new Dictionary<string, ScriptAsset>();
        Serializer = new XmlSerializer(typeof (ScriptAsset));
	}

	public static void Precache()
	{
		Precache("SquadFollowPlayer");
    }

    private static void PrecacheAssets(string letter, int firstIndex, int incrementIndexStart, int max)
    {
        // Both bounds are included: letter A, firstIndex 1, start 2 and max 3 preload Move_A_1_2
        // and Move_A_1_3.
        for (int i = incrementIndexStart; i <= max; i++)
        {
            Precache("Move_" + letter + "_" + firstIndex + "_" + i);
        }
    }

	public static ScriptAsset GetScript(string assetName)
	{        
        ScriptAsset ret;
        // The lookup here uses the name as given and does not trim it, so a padded name misses,
        // logs the error, and is then found by Precache after trimming.
        if (m_scriptAssets.TryGetValue(assetName, out ret))
        {
            return ret;
        }
        Logger.LogError("script " + assetName + " not precached", LogLevel.Error, "NONE");

	    return Precache(assetName);
	}

    public static ScriptAsset Precache(string assetName)
    {
        assetName = assetName.Trim();

        ScriptAsset ret;
        if (m_scriptAssets.TryGetValue(assetName, out ret))
        {
            return ret;
        }

        TextAsset l = Resources.Load(assetName) as TextAsset;

        // A missing resource is logged and returns null without being cached, so each later
        // request tries the load again and logs again.
        if (l == null)
        {
            Logger.LogError("can't find " + assetName, LogLevel.Error, "NONE");
            return null;
        }

        SimpleXmlSerializer simpleSerializer = new SimpleXmlSerializer();
        ScriptAsset asset = simpleSerializer.LoadFromString<ScriptAsset>(l.text, Serializer);

        // Dictionary.Add is safe at this point because the TryGetValue above has just shown that
        // the key is absent.
        m_scriptAssets.Add(assetName, asset);

        return asset;
    }
}
