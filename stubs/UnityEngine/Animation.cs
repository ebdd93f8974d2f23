// Stand-in for Unity's Animation (UnityEngine): the legacy animation component; records which clip was asked to play and
// each clip's settings. No clip data exists here, so a clip's state is made the first time it is named.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		string m_playing;

		public AnimationState this[string name]
		{
			get
			{
				if (!m_states.TryGetValue(name, out AnimationState state)) m_states[name] = state = new AnimationState(name);
				return state;
			}
		}

		public bool isPlaying => m_playing != null;
		public bool IsPlaying(string name) => m_playing == name;

		// Plays the default clip.
		public bool Play() => Play("");
		public bool Play(string animation)
		{
			m_playing = animation;
			return true;
		}
		public void Stop() => m_playing = null;
	}
}
