/*
 * Keeps an ordered line of ground points with its running length, each point's distance from the
 * one before, and a horizontal normal at each point. AddPoint keeps these values up to date as
 * points arrive. The Initialize overloads and SpreadPoints rebuild the line through AddPoint,
 * optionally resampled at even spacing and pushed sideways along the normals. SetNewCenter moves
 * every point so that their average lands on a target.
 */
using System.Collections.Generic;
using UnityEngine;

// A line drawn on the ground: its points, each with its distance from the previous one and its normal
// (the horizontal perpendicular of the line at that point).
public class LineNormal
{
	public struct LinePointNormal
	{
		public Vector3 Position;
		public Vector3 Normal;
		public float DistanceFromPrevious;

		public float Distance(ref Vector3 position)
		{
			return Vector3.Distance(Position, position);
		}
	}

	readonly List<LinePointNormal> m_points = new List<LinePointNormal>();
	float m_length;

	public LineNormal()
	{
	}

	public LineNormal(Vector3 position)
	{
		AddPoint(position);
	}

	public LineNormal(LineNormal line)
	{
		Initialize(line);
	}

	public int PointCount
	{
		get { return m_points.Count; }
	}

	public float Length
	{
		get { return m_length; }
	}

	public LinePointNormal GetPoint(int index)
	{
		// An out-of-range index clamps to an end: on four points, -3 reads point 0 and 10 reads
		// point 3.
		return m_points[Mathf.Clamp(index, 0, m_points.Count - 1)];
	}

	public Vector3 GetPosition(int index)
	{
		return GetPoint(index).Position;
	}

	public void Clear()
	{
		m_points.Clear();
		m_length = 0f;
	}

	public void AddPoint(Vector3 position)
	{
		AddPoint(new LinePointNormal() { Position = position });
	}

	public void AddPoint(LinePointNormal point)
	{
		point.DistanceFromPrevious = 0f;
		if (m_points.Count > 0)
		{
			point.DistanceFromPrevious = Vector3.Distance(m_points[m_points.Count - 1].Position, point.Position);
			m_length += point.DistanceFromPrevious;
		}
		m_points.Add(point);
		// Starts one point back, because the new point becomes the old last point's forward
		// neighbour and changes its normal.
		ComputeNormals(m_points.Count - 2);
	}

	public void Initialize(LineNormal line)
	{
		Clear();
		for (int i = 0; i < line.PointCount; i++)
			AddPoint(line.GetPoint(i).Position);
	}

	// Points every 'spacing' along the line.
	public void Initialize(LineNormal line, float spacing)
	{
		Initialize(line, 0f, spacing);
	}

	// Points every 'spacing' along the line, moved by 'offset' along their normal.
	public void Initialize(LineNormal line, float offset, float spacing)
	{
		Clear();
		if (line.PointCount == 0)
			return;
		List<Vector3> positions = Resample(line, spacing);
		LineNormal source = new LineNormal();
		foreach (Vector3 position in positions)
			source.m_points.Add(new LinePointNormal() { Position = position });
		// Normals come from the resampled line, computed all at once before any offset moves the
		// points.
		source.ComputeNormals(0);
		for (int i = 0; i < source.PointCount; i++)
			AddPoint(source.m_points[i].Position + source.m_points[i].Normal * offset);
	}

	public void SpreadPoints(float spacing)
	{
		List<Vector3> positions = Resample(this, spacing);
		Clear();
		foreach (Vector3 position in positions)
			AddPoint(position);
	}

	public void SetNewCenter(Vector3 center)
	{
		if (m_points.Count == 0)
			return;
		Vector3 current = Vector3.zero;
		foreach (LinePointNormal point in m_points)
			current += point.Position;
		// Moving every point by the same amount leaves distances, length and normals valid. For
		// example, points (0,0,0) and (2,0,0) centred on (5,0,1) move by (4,0,1).
		Vector3 move = center - current / m_points.Count;
		for (int i = 0; i < m_points.Count; i++)
		{
			LinePointNormal point = m_points[i];
			point.Position += move;
			m_points[i] = point;
		}
	}

	static List<Vector3> Resample(LineNormal line, float spacing)
	{
		List<Vector3> result = new List<Vector3>();
		// Needs at least one point. The first point is kept, and a spacing of zero or less returns
		// only that point.
		result.Add(line.m_points[0].Position);
		if (spacing <= 0f)
			return result;
		// toNext is the distance still needed to reach the next sample, carried across segment
		// ends. For example, points at x 0, 3 and 5 with spacing 2 give samples at 0, 2 and 4; the
		// end at 5 is dropped.
		float toNext = spacing;
		for (int i = 1; i < line.m_points.Count; i++)
		{
			Vector3 from = line.m_points[i - 1].Position;
			Vector3 to = line.m_points[i].Position;
			float segment = Vector3.Distance(from, to);
			float done = 0f;
			while (segment - done >= toNext - 0.0001f)
			{
				done += toNext;
				result.Add(Vector3.Lerp(from, to, done / segment));
				toNext = spacing;
			}
			toNext -= segment - done;
		}
		return result;
	}

	void ComputeNormals(int from)
	{
		int count = m_points.Count;
		for (int i = Mathf.Max(from, 0); i < count; i++)
		{
			// Direction runs from the previous neighbour to the next one, clamped at the ends,
			// then is flattened onto the ground.
			Vector3 direction = count < 2 ? Vector3.zero : m_points[Mathf.Min(i + 1, count - 1)].Position - m_points[Mathf.Max(i - 1, 0)].Position;
			direction.y = 0f;
			LinePointNormal point = m_points[i];
			// A quarter turn about Y: direction (1,0,0) gives the normal (0,0,-1), and a lone
			// point gets a zero normal.
			point.Normal = new Vector3(direction.z, 0f, -direction.x).normalized;
			m_points[i] = point;
		}
	}
}
