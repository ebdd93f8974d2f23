using System;
using System.Collections;
using System.IO;
using UnityEngine;

// Cache disque des illustrations du shop, valable pour une version du shop
public class ImageCache
{
    // Version du shop annoncée par le serveur à la connexion
    public static int ServerVersion;

    private readonly string m_folder;
    private int m_version = -1;

    public ImageCache(Func<IEnumerator, Coroutine> startCoroutine, string versionUrl, string baseUrl)
    {
        m_folder = Path.Combine(Application.persistentDataPath, "ImageCache");
    }

    private string VersionFile
    {
        get
        {
            return Path.Combine(m_folder, "version.txt");
        }
    }

    // Relit la version du cache ; un cache d'une autre version du shop est vidé
    public void Load()
    {
        if (File.Exists(VersionFile))
        {
            int.TryParse(File.ReadAllText(VersionFile), out m_version);
        }

        if (m_version != ServerVersion && Directory.Exists(m_folder))
        {
            Directory.Delete(m_folder, true);
        }

        m_version = ServerVersion;
    }

    public void Save()
    {
        Directory.CreateDirectory(m_folder);
        File.WriteAllText(VersionFile, m_version.ToString());
    }
}
