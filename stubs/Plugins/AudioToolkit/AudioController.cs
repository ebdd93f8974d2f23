// Stand-in for ClockStone's Audio Toolkit (AudioController, AudioObject, AudioCategory, AudioItem): no sound device.
// It keeps the categories, their volumes and pause state, and what plays. Items named "*_Lp" (this game's loops) or
// marked Loop play until stopped; other sounds end on the next frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioItem
{
	public string Name;
	public bool Loop;

	public AudioItem(string name, bool loop = false) { Name = name; Loop = loop; }
}

public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
	public bool IsPaused;
	public List<AudioItem> AudioItems = new List<AudioItem>();

	public AudioCategory(string name) { Name = name; }
}

public class AudioObject
{
	public readonly string audioID;
	public readonly AudioCategory category;
	public readonly bool isMusic;
	internal readonly bool loop;
	internal int startFrame;
	bool m_paused, m_playing = true;

	internal AudioObject(string id, AudioCategory cat, bool music, bool isLoop)
	{
		audioID = id; category = cat; isMusic = music; loop = isLoop; startFrame = Time.frameCount;
	}

	public float volume => category != null ? category.Volume : 1f;
	public bool IsPlaying() => m_playing && !m_paused;
	public bool IsPaused() => m_playing && m_paused;
	public void Pause() => m_paused = true;
	public void Unpause() => m_paused = false;

	public void Stop()
	{
		m_playing = false;
		if (AudioController.DoesInstanceExist()) AudioController.Instance.playing.Remove(this);
	}
}

public class AudioController : MonoBehaviour
{
	static AudioController s_instance;

	internal readonly List<AudioObject> playing = new List<AudioObject>();
	readonly Dictionary<string, AudioCategory> m_categories = new Dictionary<string, AudioCategory>();
	readonly List<KeyValuePair<float, string>> m_future = new List<KeyValuePair<float, string>>();
	AudioObject m_music;

	// The sounds now playing (paused ones included), and the ids played, oldest first (last 1000).
	public IReadOnlyList<AudioObject> Playing => playing;
	public readonly List<string> History = new List<string>();

	public static AudioController Instance
	{
		get
		{
			if (s_instance == null)
			{
				var go = new GameObject("AudioController");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<AudioController>();
			}
			return s_instance;
		}
	}

	void Awake()
	{
		if (s_instance == null) s_instance = this;
	}

	void Update()
	{
		for (int i = m_future.Count - 1; i >= 0; i--)
		{
			if (m_future[i].Key > Time.time) continue;
			string id = m_future[i].Value;
			m_future.RemoveAt(i);
			Play(id);
		}
		playing.RemoveAll(o => !o.loop && !o.isMusic && !o.IsPaused() && o.startFrame < Time.frameCount);
	}

	public static bool DoesInstanceExist() => s_instance != null;

	public static AudioCategory GetCategory(string name)
	{
		var cats = Instance.m_categories;
		// An unknown name makes a new, empty category here, whereas Audio Toolkit's GetCategory
		// returns null for a category it does not have.
		if (!cats.TryGetValue(name, out AudioCategory c)) cats[name] = c = new AudioCategory(name);
		return c;
	}

	public static AudioItem GetAudioItem(string audioID) =>
		Instance.m_categories.Values.SelectMany(c => c.AudioItems).FirstOrDefault(i => i.Name == audioID);

	static AudioCategory CategoryOf(string audioID) =>
		Instance.m_categories.Values.FirstOrDefault(c => c.AudioItems.Any(i => i.Name == audioID));

	static AudioObject Start(string audioID, bool music)
	{
		var inst = Instance;
		// An id that is listed in no category still starts here, with a null category and a volume
		// of 1, whereas Audio Toolkit's Play warns and returns null for an unknown id.
		AudioItem item = GetAudioItem(audioID);
		var obj = new AudioObject(audioID, music ? GetCategory("musics") : CategoryOf(audioID), music,
			(item != null && item.Loop) || audioID.EndsWith("_Lp"));
		if (obj.category != null && obj.category.IsPaused) obj.Pause();
		inst.playing.Add(obj);
		inst.History.Add(audioID);
		if (inst.History.Count > 1000) inst.History.RemoveAt(0);
		return obj;
	}

	public static AudioObject Play(string audioID) => Start(audioID, false);

	public static AudioObject PlayMusic(string audioID)
	{
		var inst = Instance;
		inst.m_music?.Stop();
		return inst.m_music = Start(audioID, true);
	}

	// Plays the sound after delay seconds.
	public static void PlayFutur(string audioID, float delay)
	{
		Instance.m_future.Add(new KeyValuePair<float, string>(Time.time + delay, audioID));
	}

	// The sounds now playing that match; none when there is no AudioController.
	static List<AudioObject> Find(System.Func<AudioObject, bool> match) =>
		s_instance == null ? new List<AudioObject>() : s_instance.playing.Where(match).ToList();

	public static bool Stop(string audioID)
	{
		var found = Find(o => o.audioID == audioID);
		found.ForEach(o => o.Stop());
		return found.Count > 0;
	}

	public static void PauseSound(string audioID) => Find(o => o.audioID == audioID).ForEach(o => o.Pause());
	public static void UnpauseSound(string audioID) => Find(o => o.audioID == audioID).ForEach(o => o.Unpause());

	public static void PauseCategory(string name)
	{
		AudioCategory c = GetCategory(name);
		c.IsPaused = true;
		Find(o => o.category == c).ForEach(o => o.Pause());
	}

	public static void UnpauseCategory(string name)
	{
		AudioCategory c = GetCategory(name);
		c.IsPaused = false;
		Find(o => o.category == c).ForEach(o => o.Unpause());
	}

	// Stops every paused sound.
	public static void ClearPaused() => Find(o => o.IsPaused()).ForEach(o => o.Stop());

	// Sets the volume at once (no fade without a sound device).
	public static void SetCategoryVolume(string name, float volume, float fadeTime = 0f, bool persist = false)
	{
		GetCategory(name).Volume = volume;
	}

	public static float MusicsVolume
	{
		get => GetCategory("musics").Volume;
		set => GetCategory("musics").Volume = value;
	}

	void OnDestroy()
	{
		if (ReferenceEquals(s_instance, this)) s_instance = null;
	}
}
