/*
 * Shows a popup whenever the success manager reports a success. The first instance registers
 * OnSuccesReceived as the manager's listener and keeps its Root alive across scene loads, and any
 * later copy destroys its own Root. Each notification tints the border with the player colour and
 * starts a timed coroutine that lowers the music, shows the title and description, restores the
 * volume and hides the popup.
 */
using UnityEngine;
using System.Collections;

public class SuccesPanelEventListener : MonoBehaviour
{
    public GameObject Root;
    public UILabel SuccesTitle;
    public UILabel SuccesDesc;
    public UISprite BorderToTint;
    public static SuccesPanelEventListener instance;

	// Use this for initialization
	void Start ()
	{
        // The first instance wins. A later copy, for example from a reloaded scene, removes its
        // whole Root and returns before touching the listener.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(Root);
            return;
        }

        // This is an assignment, not +=, so it replaces any listener set earlier.
        SuccesManager.Instance.SuccesListeners = OnSuccesReceived;

        DontDestroyOnLoad(Root);
    }

    void OnDestroy()
    {
        // Only the registered instance clears the listener, so destroying a duplicate does not
        // unregister the live one.
        if (instance == this)
            SuccesManager.Instance.SuccesListeners = null;
    }

	public void OnSuccesReceived(Success succes)
	{
		if (GameTools.Player != null)
		{
			BorderToTint.color = GameTools.Player.Color;
		}
		StartCoroutine(WaitBeforClos(succes));
	}

    IEnumerator WaitBeforClos(Success succes)
    {
		// The volume is read before it is lowered so that it can be restored later.
		float volume = AudioController.MusicsVolume;
		AudioController.SetCategoryVolume("musics", 0.4f, 0.3f, false);
		AudioController.Play("Mus_Jingle_Popup_Achievment");
        // Timeline from the call: the popup shows at 0.34 s, the music ramps back over 1 s
        // starting at 1.5 s, and the popup hides at 2.34 s.
        yield return new WaitForSeconds(0.34f);
        GetComponentInChildren<SpriteAnimable>().PlayAnimation("Show");
        SuccesTitle.text = succes.GetTitle();
        SuccesDesc.text = succes.GetDescription();
        yield return new WaitForSeconds(1.16f);
		AudioController.SetCategoryVolume("musics", volume, 1.0f, true);
		yield return new WaitForSeconds(0.84f);
        GetComponentInChildren<SpriteAnimable>().PlayAnimation("Hide");
    }

	// Update is called once per frame
	void Update ()
	{
	    
	}
}
