/*
 * Enables the object's UIButton only when the player's collection has at least one unlocked part
 * and AllowEnable is true. Start polls every 0.1 seconds until a player exists, then sets the
 * button state once. After that, Update re-checks every frame while the button is disabled.
 */
using UnityEngine;
using System.Collections;

public class CollectionButtonEnabler : MonoBehaviour
{
    UIButton m_button;
    public bool AllowEnable = true;
	// Use this for initialization

	void Start()
    {
        StartCoroutine(StartRoutine());
    }

    IEnumerator StartRoutine()
    {
        while(GameTools.Player == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (GameTools.Player.Collection != null)
        {
            GetComponent<UIButton>().enabled = (GameTools.Player.Collection.UnlockedPartCount() > 0 && AllowEnable);
        }
        else
        {
            GetComponent<UIButton>().enabled = false;
        }
    }

    public void CheckEnable()
    {
        if(GameTools.Player == null || GameTools.Player.Collection == null)
        {
            return;
        }
        FindButton();
        m_button.enabled = (GameTools.Player.Collection.UnlockedPartCount() > 0 && AllowEnable);
    }

    void FindButton()
    {
        if (m_button == null)
        {
            m_button = GetComponent<UIButton>();
        }
    }
	// Update is called once per frame
	public void Update ()
    {
        FindButton();
        // Once the button is enabled, the per-frame checks stop.
        if(m_button.enabled)
        {
            return;
        }
        CheckEnable();
	}
}
