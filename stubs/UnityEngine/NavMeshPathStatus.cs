// Stand-in for Unity's NavMeshPathStatus (UnityEngine).
namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
}
