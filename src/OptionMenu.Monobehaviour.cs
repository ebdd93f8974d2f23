/*
 * Runs the options panel. Start sets the sound and music toggles from the FXVolume and MusicVolume
 * prefs and shows the gift code and version. The toggle handlers flip the toggle, store 1 or 0 in
 * the matching pref, and ask MusicsManager to apply the volume again. The back button presses
 * CloseButton, and Close invokes OnClose.
 */
using System;
using UnityEngine;
using System.Collections;

public class OptionMenu : MonoBehaviour
{
	public GameObject SoundFXObject;
	public GameObject MusicObject;
	public GameObject ReplayObject;
	public GameObject CreditsObject;
	public GameObject FacebookContainer;
	public GameObject OfflineContainer;

	public UIButton CloseButton;
    public UILabel CrossCodeLabel;
    public UILabel VersionLabel;

	/// <summary>
	/// Defaults to an empty action, so Close can call it without a null check.
	/// </summary>
	public Action OnClose = () => {};

	void Awake ()
	{
		if(OfflineVersion.IsOffline)
		{
			FacebookContainer.SetActive(false);
			OfflineContainer.SetActive(true);
		}
	}

	void Start()
	{
		ToogleButtonVisual soundFXtoogleButtonVisual = SoundFXObject.GetComponentInChildren<ToogleButtonVisual>();
		float value = (float)PlayerPrefs.GetFloat("FXVolume", 1.0f);
		
		// Only a stored value of exactly 1 shows as on; any other value shows the toggle off.
		soundFXtoogleButtonVisual.SetState(value == 1, true);
		MusicsManager.Instance.SetFXVolume();
		
		ToogleButtonVisual musictoogleButtonVisual = MusicObject.GetComponentInChildren<ToogleButtonVisual>();
		float valueMusic = (float)PlayerPrefs.GetFloat("MusicVolume", 1.0f);
		
		musictoogleButtonVisual.SetState(valueMusic == 1, true);

        // Without a current player, the gift code label keeps its previous text.
        if (GameTools.Player != null)
		    CrossCodeLabel.text = GameTools.Player.GiftCode;

        VersionLabel.text = "v " + CurrentBundleVersion.Version + "";
    }

	void Update()
	{
		if(BackButtonHelper.IsBackDown(false))
		{
			CloseButton.OnPress(true);
			return;
		}
	}

    public void Close()
    {
        OnClose();
    }

    public void OnSoundFXValueChanged()
    {
        SoundFXObject.GetComponentInChildren<ToogleButtonVisual>().Toogle();
		StartCoroutine(CheckSoundFXVolume());
	}

	IEnumerator CheckSoundFXVolume()
	{
		// Turning effects off waits 0.2 s before the volume is saved and applied; turning them on
		// applies at once.
		if( !SoundFXObject.GetComponentInChildren<ToogleButtonVisual>().IsOn() )
		{
			yield return new WaitForSeconds(0.2f);
		}

		float volume = SoundFXObject.GetComponentInChildren<ToogleButtonVisual>().IsOn() ? 1 : 0;
		PlayerPrefs.SetFloat("FXVolume", volume);

        MusicsManager.Instance.SetFXVolume();
    }

    public void OnMusicValueChanged()
    {
        MusicObject.GetComponentInChildren<ToogleButtonVisual>().Toogle();
        // The state is read after Toogle, so the stored volume matches the new toggle state.
        float volume = MusicObject.GetComponentInChildren<ToogleButtonVisual>().IsOn() ? 1 : 0;
        PlayerPrefs.SetFloat("MusicVolume", volume);

        MusicsManager.Instance.SetMusicVolume();
    }

    public void OnClickReplay()
    {
    	StartCoroutine(PlayVideo());
	}

	IEnumerator PlayVideo()
	{
		// The movie can be cancelled by any input and is scaled to fit its aspect ratio.
		Handheld.PlayFullScreenMovie(VideoManager.VideoPath, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		yield return new WaitForSeconds(0.25f);
		yield return new WaitForEndOfFrame();
	}

   	public void OnClickCredits()
   	{
    	
	}
}
