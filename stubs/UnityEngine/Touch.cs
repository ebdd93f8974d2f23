// Stand-in for Unity's Touch (UnityEngine): a finger on the screen; settable so the host/tests can feed Input.SetTouches.
namespace UnityEngine;

public struct Touch
{
	public Vector2 position { get; set; }
}
