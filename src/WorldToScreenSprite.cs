/*
 * Each LateUpdate moves this object to the screen position that UI.Instance computes for
 * WorldPosition, converted back through the main camera, and hides the object once LifeTime has
 * run out.
 */
using UnityEngine;

internal class WorldToScreenSprite : MonoBehaviour
{
    public float LifeTime;
    public Vector3 WorldPosition;

    private void LateUpdate()
    {
        Vector2 screenPos = UI.Instance.ComputeScreenPosition(WorldPosition);
        transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        // Deactivates rather than destroys, so reusing the object requires setting LifeTime again
        // before reactivating it.
        LifeTime -= Time.deltaTime;
        if (LifeTime < 0)
        {
            gameObject.SetActive(false);
        }
    }
}
