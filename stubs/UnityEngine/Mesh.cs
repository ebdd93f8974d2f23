// Stand-in for Unity's Mesh (UnityEngine): vertex data arrays (copied in and out, as Unity does).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Arrays are stored without Unity's checks: triangle indices are not tested against the vertex
	/// count.
	/// </summary>
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = Array.Empty<Vector3>(), m_normals = Array.Empty<Vector3>();
		Vector2[] m_uv = Array.Empty<Vector2>();
		Color[] m_colors = Array.Empty<Color>();
		int[] m_triangles = Array.Empty<int>();

		public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])value.Clone(); }
		public Vector3[] normals { get => (Vector3[])m_normals.Clone(); set => m_normals = (Vector3[])value.Clone(); }
		public Vector2[] uv { get => (Vector2[])m_uv.Clone(); set => m_uv = (Vector2[])value.Clone(); }
		public Color[] colors { get => (Color[])m_colors.Clone(); set => m_colors = (Color[])value.Clone(); }
		public int[] triangles { get => (int[])m_triangles.Clone(); set => m_triangles = (int[])value.Clone(); }
	}
}
