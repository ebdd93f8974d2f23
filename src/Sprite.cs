/*
 * Setters only store values; the quad's corners are recomputed by UpdateCorners alone, which the
 * constructor, SetPosition with updateCorners, and the batch call. An XY size stands the quad up
 * along world up; an XZ size lays it flat along forward.
 */
using UnityEngine;

/// <summary>
/// A sprite of a batch: its position, size, rotation, layer, UVs and colour. Nothing draws it here; the batch keeps its corners.
/// </summary>
public class Sprite
{
    public enum EnumAnchor
    {
        Center,
        Bottom
    }

    public EnumAnchor Anchor = EnumAnchor.Center;
    public bool hidden;
    public Vector3 offset;

    private Color m_color = Color.white;
    private float m_width;
    private float m_height;
    private bool m_flat;
    private Vector3 m_rotationAxis = Vector3.forward;
    private float m_rotation;
    private int m_drawLayer;
    private SpriteElement m_element;
    private Rect m_uvs;
    private readonly Vector3[] m_corners = new Vector3[4];

    public Sprite(float width, float height, Vector3 position)
    {
        SetSizeXY(width, height);
        offset = position;
        UpdateCorners();
    }

    public Color color
    {
        get { return m_color; }
    }

    public Vector3 middle
    {
        // With a bottom anchor on a standing quad the offset is the bottom edge, so half the
        // height is added; flat or centred quads are already centred on the offset.
        get { return Anchor == EnumAnchor.Bottom && !m_flat ? offset + Vector3.up * (m_height * 0.5f) : offset; }
    }

    internal Vector3[] Corners
    {
        get { return m_corners; }
    }

    public void SetColor(Color color)
    {
        m_color = color;
    }

    public void SetPosition(Vector3 position, bool updateCorners = false)
    {
        offset = position;
        if (updateCorners)
            UpdateCorners();
    }

    public void SetRotation(float angle)
    {
        SetRotation(Vector3.forward, angle);
    }

    public void SetRotation(Vector3 axis, float angle)
    {
        m_rotationAxis = axis;
        m_rotation = angle;
    }

    public void SetSizeXY(float width, float height)
    {
        m_width = width;
        m_height = height;
        m_flat = false;
    }

    public void SetSizeXZ(float width, float depth)
    {
        m_width = width;
        m_height = depth;
        m_flat = true;
    }

    public void SetUV(SpriteElement element, Rect uvs)
    {
        m_element = element;
        m_uvs = uvs;
    }

    public void SetDrawLayer(int layer)
    {
        m_drawLayer = layer;
    }

    public void SetDrawLayerFromPosition(Vector3 position)
    {
        // Larger x+z gives a lower layer, and x−z breaks ties: x=1, z=2 gives −(3*1000 + 1 − 2) =
        // −2999.
        SetDrawLayer(-(int)((position.x + position.z) * 1000 + position.x - position.z));
    }

    /// <summary>
    /// The four corners of the quad, around the anchor, turned by the rotation.
    /// </summary>
    internal void UpdateCorners()
    {
        Vector3 right = Vector3.right * (m_width * 0.5f);
        Vector3 up = (m_flat ? Vector3.forward : Vector3.up) * m_height;
        // A centre anchor starts the quad half its height below the offset; a bottom anchor starts
        // it at the offset.
        Vector3 bottom = Anchor == EnumAnchor.Bottom ? Vector3.zero : -up * 0.5f;
        Quaternion rotation = Quaternion.AngleAxis(m_rotation, m_rotationAxis);

        // Corners are bottom-left, bottom-right, top-right, top-left, each turned about the
        // offset.
        m_corners[0] = offset + rotation * (bottom - right);
        m_corners[1] = offset + rotation * (bottom + right);
        m_corners[2] = offset + rotation * (bottom + up + right);
        m_corners[3] = offset + rotation * (bottom + up - right);
    }
}
