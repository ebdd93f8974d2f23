/*
 * Counts real time from Awake. After TimeBeforeSplash seconds, or on a click, it destroys the
 * popup and loads the Splash scene.
 */
using UnityEngine;

// Popup d'inactivité : après TimeBeforeSplash secondes (ou au clic) le joueur est renvoyé au Splash
public class DisconnectionInactivity : MonoBehaviour
{
    public static DisconnectionInactivity Instance = null;

    public int TimeBeforeSplash = 30;

    private float m_timeShown;

    void Awake()
    {
        Instance = this;
        // realtimeSinceStartup ignores the time scale, so the countdown runs even when the game is
        // paused.
        m_timeShown = Time.realtimeSinceStartup;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Update()
    {
        if (Time.realtimeSinceStartup - m_timeShown >= TimeBeforeSplash)
        {
            OnClick();
        }
    }

    public void OnClick()
    {
        Destroy(gameObject);
        Application.LoadLevel("Splash");
    }
}
