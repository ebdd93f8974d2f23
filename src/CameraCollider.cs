/*
 * Tags a camera-boundary collider with one of four diagonal directions. Setting Direction stores
 * the value, derives a horizontal unit normal and tints the renderer with a new Diffuse material,
 * so each side shows its own colour.
 */
using UnityEngine;

public class CameraCollider : MonoBehaviour
{
    public Vector3 NormalDirection;

    [SerializeField]
    private DirectionCollider m_direction;
    public DirectionCollider Direction
    {
        get
        {
            return m_direction;
        }

        set
        {
            m_direction = value;

            // Each case points the normal along a diagonal of the XZ plane. For example, Up gives
            // (1, 0, 1), and the normalization after the switch turns it into about (0.707, 0,
            // 0.707).
            switch (value)
            {
                case DirectionCollider.Down:
                    NormalDirection = new Vector3(-1, 0, -1);
                    // Assigning material gives this renderer its own instance, so the colour then
                    // set through sharedMaterial changes only this object.
                    renderer.material = new Material(Shader.Find("Diffuse"));
                    renderer.sharedMaterial.color = new Color(1, 0, 0);
                    break;
                case DirectionCollider.Left:
                    NormalDirection = new Vector3(-1, 0, 1);
                    renderer.material = new Material(Shader.Find("Diffuse"));
                    renderer.sharedMaterial.color = new Color(0, 1, 0);
                    break;
                case DirectionCollider.Right:
                    NormalDirection = new Vector3(1, 0, -1);
                    renderer.material = new Material(Shader.Find("Diffuse"));
                    renderer.sharedMaterial.color = new Color(0, 0, 1);
                    break;
                case DirectionCollider.Up:
                    NormalDirection = new Vector3(1, 0, 1);
                    renderer.material = new Material(Shader.Find("Diffuse"));
                    renderer.sharedMaterial.color = new Color(0, 1, 1);
                    break;
                // Any other value keeps the previous normal, which is still renormalized below.
                default:
                    break;
            }

            NormalDirection = NormalDirection.normalized;
        }
    }
}
