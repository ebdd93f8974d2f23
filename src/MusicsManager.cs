/*
 * Lazily created singleton that remembers the level name and the music playing now. Music keys are
 * built as "Mus_" plus the level, with "_Capture" added for the secondary track. Volumes come from
 * PlayerPrefs and default to 1.
 */
using UnityEngine;

// Plays the music of the current level and applies the volumes chosen in the options.
public class MusicsManager
{
	static MusicsManager s_instance;

	string m_level;
	string m_current;

	public static MusicsManager Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new MusicsManager();
			return s_instance;
		}
	}

	public void PlayNormalMusic(string level = null, bool restart = false)
	{
		// A null level keeps the last one, so later calls need no name.
		if (level != null)
			m_level = level;
		Play("Mus_" + m_level, restart);
	}

	public void PlaySecondaryMusic()
	{
		Play("Mus_" + m_level + "_Capture", false);
	}

	public void PauseCurrentMusic()
	{
		if (m_current != null)
			AudioController.Stop(m_current);
		// Cleared so that the next Play, even with the same name, starts the music again.
		m_current = null;
	}

	public void SetMusicVolume()
	{
		AudioController.SetCategoryVolume("musics", PlayerPrefs.GetFloat("MusicVolume", 1.0f), 0f, true);
	}

	public void SetFXVolume()
	{
		float volume = PlayerPrefs.GetFloat("FXVolume", 1.0f);
		foreach (string category in new string[] { "fight", "foleys", "barks", "jingles", "misc" })
			AudioController.SetCategoryVolume(category, volume, 0f, true);
	}

	void Play(string music, bool restart)
	{
		// The same track keeps playing untouched unless restart is asked for.
		if (music == m_current && !restart)
			return;
		m_current = music;
		SetMusicVolume();
		AudioController.PlayMusic(music);
	}
}
