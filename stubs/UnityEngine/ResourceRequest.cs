// Stand-in for Unity's ResourceRequest (UnityEngine): result of Resources.LoadAsync, done at once.
namespace UnityEngine;

public class ResourceRequest : AsyncOperation
{
	internal ResourceRequest(Object asset) { this.asset = asset; isDone = true; progress = 1f; }
	public Object asset { get; }
}
