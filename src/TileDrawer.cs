using UnityEngine;

/// <summary>
/// Builds a flat hexagon mesh and snaps the object to its hex cell every Update, in edit mode too.
/// </summary>
[ExecuteInEditMode]
public class TileDrawer : MonoBehaviour {
	public int m_TileSize = 1;
	public Color m_Color;
	public Vector2 m_cellPosition = Vector2.zero;
	
	Vector3[] points;
    Vector2[] uv;
    Vector3[] normal;

    Color[] colors;
	MeshFilter meshfilter;
    public Mesh m_mesh;

    // Use this for initialization
	public void Start () {
		meshfilter = this.gameObject.GetComponent<MeshFilter>();
        // Needs a MeshFilter on the same object.
        meshfilter.mesh = createMesh();

        SetOnPosition();
	}


    public void SetOnPosition()
    {
        // y is fixed at 0.1.
        transform.localPosition = cellToWorld();
    }
	
	Mesh createMesh()
	{
        int points_per_hex = 6;

		// A centre vertex plus six corners, joined below as a fan of six triangles.
		points = new Vector3[points_per_hex+1]; //  +1 because of the center
        uv = new Vector2[points_per_hex + 1];
        normal = new Vector3[points_per_hex + 1];
        colors = new Color[points_per_hex + 1];

        points[0] = Vector3.zero;
        uv[0] = Vector2.one * 0.5f;
        normal[0] = Vector3.up;
        colors[0] = this.m_Color;

		m_mesh = new Mesh();
		
		m_mesh.vertices = new Vector3[6]; // 6 points for a hexagon
		
		// Here is the awesome part, calculate the shape of a hexagone
        for (int d = 0; d < 6; ++d)
        {
            // Corners at 60-degree steps from +x in the xz-plane, scaled by m_TileSize.
            Vector3 n = Rotate(Vector3.right, d * 60 * 3.14f / 180.0f);
            // Maps corner x and z from -1..1 to 0..1, with the centre at 0.5.
            uv[d + 1] = new Vector2((n.x + 1) / 2, (n.z + 1) / 2);
            points[d + 1] = m_TileSize * n;
            normal[d + 1] = Vector3.up;
            colors[d + 1] = this.m_Color;
        }
		m_mesh.vertices = points;
		
		m_mesh.uv = uv;
		m_mesh.colors = colors;
		// Corners run clockwise seen from +y, so each fan triangle 0, d, d+1 faces up like the
		// normals. Reversing the order would cull the tile from above.
		m_mesh.normals = normal;
		
		
		// For each type of triangle
		m_mesh.triangles = new int[]
		{
			// vertices in this order IMPORTANT
			0,1,2,
			0,2,3,    
			0,3,4,
			0,4,5,
			0,5,6,
			0,6,1
		};
		
		m_mesh.name = "superHexagone" ;
		
		return m_mesh;
	}	
	
	// transforms the tiles cell position to the world position
	Vector3 cellToWorld()
	{
		// add an offset to the position so we only have to deal with one view of positions going left-right and down-up
		float modifier = m_TileSize * ((m_cellPosition.y + 2000) % 2) * 3 / 2;
		
		// we went on a hexagon grid here, where the step x is 3/2 the size of the hexagon and y is sqrt(3) / 2 the wight * y
		return new Vector3(m_TileSize * m_cellPosition.x * 3  + modifier, 0.1f, m_TileSize * Mathf.Sqrt(3) / 2 * m_cellPosition.y);
    }

    // transforms the world position to the tiles cell position
    Vector2 GetCellPosition()
    {
        // add an offset to the position so we only have to deal with one view of positions going left-right and down-up
        int y = (int)Mathf.Round(transform.localPosition.z / ((float)m_TileSize * Mathf.Sqrt(3) / 2));

        // Inverse of cellToWorld. C# % keeps the sign of the dividend, so +2000 keeps odd rows at
        // 1 for y down to -2000. Odd rows are shifted 1.5 tiles, half of the 3-tile x step. With
        // size 1, cell (2, 3) sits at x 7.5, z about 2.6, and this returns (2, 3).
        float modifier = (((y + 2000) % 2)) * 0.5f;

        // we went on a hexagon grid here, where the step x is 3/2 the size of the hexagon and y is sqrt(3) / 2 the wight * y
        int x = (int)Mathf.Round((transform.localPosition.x) / ((float)m_TileSize * 3) - modifier);

        return new Vector2(x, y);
    }
		

	/// <summary>
	/// Rotates about the y axis; a positive angle turns +x toward -z.
	/// </summary>
	Vector3 Rotate( Vector3 v, float a )
	{
		// pre renderes the cos and sin for the rotation
		float cosa = Mathf.Cos( a ) ;
		float sina = Mathf.Sin( a ) ;
		
		// rotates the vector
		// the rotation takes place from right to left
		return new Vector3(v.x * cosa + v.z * sina , v.y, v.z * cosa - v.x * sina);
	}

	/// <summary>
	/// Moving the object by hand rounds it to the nearest cell on the next Update.
	/// </summary>
	void Update () {
        Vector2 newCellPosition = GetCellPosition();
		m_cellPosition = newCellPosition;
        SetOnPosition();
	}
}
