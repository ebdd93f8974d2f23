/*
 * On start, turns off the renderer of each direct child, so these colliders keep working but are
 * not drawn.
 */
using UnityEngine;

public class CameraColliders : MonoBehaviour
{
    public bool Debug;

    void Start()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject go = transform.GetChild(i).gameObject;
            go.renderer.enabled = false;
        }
    }
}
