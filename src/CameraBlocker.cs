using UnityEngine;

// A UI element under which the creation map camera does not move.
public class CameraBlocker : MonoBehaviour
{
}
