// Stand-in for Unity's AsyncOperation (UnityEngine): a scene load that Engine.Step advances over frames; yieldable.
namespace UnityEngine;

public class AsyncOperation : YieldInstruction
{
	internal string scene;
	internal bool additive;
	public bool isDone { get; internal set; }
	public float progress { get; internal set; }
	public bool allowSceneActivation { get; set; } = true;
	public int priority { get; set; }
}
