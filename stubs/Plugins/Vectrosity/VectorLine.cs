// Stand-in for the Vectrosity plug-in (VectorLine, LineType, Joins): a line keeps its points, colours, width, range and
// the height it was last drawn at, on a vectorObject GameObject; nothing is drawn.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }

	public enum Joins { Fill, Weld, None }

	public class VectorLine
	{
		public string name;
		public Vector3[] points3;
		public Color[] colors;
		public float lineWidth;
		public LineType lineType;
		public Joins joins = Joins.None;
		public bool continuousTexture;
		public int drawStart;
		public int drawEnd;
		public GameObject vectorObject;
		// Heights given to the last Draw3DFlat (one, or one per point); null after Draw3D.
		public float[] drawHeights;
		public int drawCount;

		public VectorLine(string name, Vector3[] points, Color[] colors, Material material, float width, LineType lineType = LineType.Discrete)
		{
			this.name = name;
			points3 = points;
			this.colors = colors ?? new Color[0];
			lineWidth = width;
			this.lineType = lineType;
			drawEnd = points.Length - 1;
			vectorObject = new GameObject("Vector " + name);
			vectorObject.AddComponent<MeshRenderer>().sharedMaterial = material;
		}

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType = LineType.Discrete)
			: this(name, points, null, material, width, lineType) { }

		// One colour for every segment.
		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType = LineType.Discrete)
			: this(name, points, null, material, width, lineType) { SetColor(color); }

		public bool active
		{
			get => vectorObject != null && vectorObject.activeSelf;
			set { if (vectorObject != null) vectorObject.SetActive(value); }
		}

		public Material material
		{
			get => vectorObject.renderer.sharedMaterial;
			set => vectorObject.renderer.sharedMaterial = value;
		}

		public void SetColor(Color color)
		{
			int n = lineType == LineType.Continuous ? points3.Length - 1 : points3.Length / 2;
			colors = new Color[Mathf.Max(n, 0)];
			for (int i = 0; i < colors.Length; i++) colors[i] = color;
		}

		public void SetColors(Color[] lineColors) => colors = (Color[])lineColors.Clone();

		public void Resize(int newCount)
		{
			System.Array.Resize(ref points3, newCount);
			drawStart = 0;
			drawEnd = newCount - 1;
		}

		public void Resize(Vector3[] newPoints)
		{
			points3 = newPoints;
			drawStart = 0;
			drawEnd = newPoints.Length - 1;
		}

		public void UpdateMesh(Vector3[] newPoints) => points3 = newPoints;

		/// <summary>
		/// Only counts the call here; Vectrosity's Draw3D builds and updates the line's mesh from
		/// its points in 3D space.
		/// </summary>
		public void Draw3D()
		{
			drawHeights = null;
			drawCount++;
		}

		public void Draw3DFlat(float height) => Draw3DFlat(new[] { height });

		public void Draw3DFlat(float[] heights)
		{
			drawHeights = (float[])heights.Clone();
			drawCount++;
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			if (line.vectorObject != null) Object.Destroy(line.vectorObject);
			line = null;
		}

		public static Vector3 GetBezierPoint3D(ref Vector3 anchor1, ref Vector3 control1, ref Vector3 anchor2, ref Vector3 control2, float t)
		{
			float u = 1f - t;
			return anchor1 * (u * u * u) + control1 * (3f * u * u * t) + control2 * (3f * u * t * t) + anchor2 * (t * t * t);
		}
	}
}
