/*
 * Offline mode is on only when the variable holds exactly the string "1". The offline user name
 * and hash persist in PlayerPrefs.
 */
using System;
using UnityEngine;

// Version hors ligne : pas de serveur, NetworkWrapperOffline répond (TACTILEWARS_OFFLINE=1)
public static class OfflineVersion
{
    public static bool IsOffline
    {
        get
        {
            return Environment.GetEnvironmentVariable("TACTILEWARS_OFFLINE") == "1";
        }
    }

    public static string UserName
    {
        get
        {
            // GetString returns an empty string when nothing was saved.
            return PlayerPrefs.GetString("OfflineUserName");
        }
        set
        {
            PlayerPrefs.SetString("OfflineUserName", value);
        }
    }

    public static string Hash
    {
        get
        {
            return PlayerPrefs.GetString("OfflineHash");
        }
        set
        {
            PlayerPrefs.SetString("OfflineHash", value);
        }
    }
}
