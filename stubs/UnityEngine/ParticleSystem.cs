// Stand-in for Unity's ParticleSystem (UnityEngine): play state and duration; no particles are simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;
		public bool isPlaying { get; private set; }

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) ps.isPlaying = true;
		}
		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) ps.isPlaying = false;
		}
	}
}
