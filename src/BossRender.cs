using UnityEngine;

/// <summary>
/// Only exposes the camera that renders the boss; it has no per-frame behaviour.
/// </summary>
public class BossRender : MonoBehaviour
{
    public Camera RenderCamera;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
