/*
 * Collects the retry callbacks of calls left unanswered into one popup. Show creates the popup
 * only when none exists and appends the callback, and a click runs every gathered callback once.
 */
using System;
using UnityEngine;

// Popup des problèmes de connexion : son bouton relance les appels restés sans réponse
public class ConnectionTroubles : MonoBehaviour
{
    public static ConnectionTroubles Instance = null;

    private Action m_retries;

    public static void Show(Action retry)
    {
        if (Instance == null)
        {
            AudioController.Play("Gui_Warning_Opening");
            GameObjectExtension.Instantiate("ConnectionTroubles", new Vector3(-5000, 5000, 0), Quaternion.identity);
        }

        // Relies on the new popup's Awake having set Instance during the instantiation above.
        Instance.m_retries += retry;
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OnClick()
    {
        // The callbacks are copied and cleared before the popup is destroyed, so each one runs
        // once.
        Action retries = m_retries;
        m_retries = null;
        Destroy(gameObject);
        retries();
    }
}
