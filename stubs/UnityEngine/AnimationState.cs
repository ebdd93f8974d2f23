// Stand-in for Unity's AnimationState (UnityEngine): playback settings of one clip of an Animation.
namespace UnityEngine
{
	public sealed class AnimationState
	{
		internal AnimationState(string name) { this.name = name; }

		public string name { get; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
	}
}
