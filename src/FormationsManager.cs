/*
 * Loads the named formations once into a static table and returns rotated copies of them. It also
 * builds square grids on request. GetFormation triggers the load itself on first use.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

// The squad formations: the named ones read from Resources/Formations.xml, and the square ones made on demand.
public static class FormationsManager
{
	static Dictionary<string, List<Vector3>> s_formations;

	public static void Initialize()
	{
		if (s_formations != null)
			return;
		// The table is created before the asset is loaded, so a missing asset leaves it empty and
		// the load is not attempted again.
		s_formations = new Dictionary<string, List<Vector3>>();
		TextAsset asset = Resources.Load("Formations") as TextAsset;
		if (asset == null)
		{
			Logger.LogError("Formations data not found");
			return;
		}
		XmlDocument document = new XmlDocument();
		document.LoadXml(asset.text);
		foreach (XmlElement element in document.GetElementsByTagName("Formation"))
		{
			List<Vector3> positions = new List<Vector3>();
			// Each Formation's text holds "x z" pairs separated by ';', giving ground-plane
			// offsets with y = 0. Parsing throws on any pair that is not two numbers.
			foreach (string point in element.InnerText.Split(';'))
			{
				string[] xz = point.Trim().Split(' ');
				positions.Add(new Vector3(float.Parse(xz[0], CultureInfo.InvariantCulture), 0f, float.Parse(xz[1], CultureInfo.InvariantCulture)));
			}
			// A repeated Name keeps the last element read.
			s_formations[element.GetAttribute("Name")] = positions;
		}
	}

	// The named formation turned to face 'direction' (a new list each call).
	public static List<Vector3> GetFormation(string name, Vector3 direction)
	{
		Initialize();
		List<Vector3> formation;
		if (!s_formations.TryGetValue(name, out formation))
		{
			Logger.LogError("Unknown formation " + name);
			return null;
		}
		// Flattening keeps the turn about the vertical axis only, and a near-zero direction leaves
		// the offsets unrotated.
		direction.y = 0f;
		Quaternion rotation = direction.sqrMagnitude > 0.0001f ? Quaternion.LookRotation(direction) : Quaternion.identity;
		List<Vector3> result = new List<Vector3>();
		foreach (Vector3 position in formation)
			result.Add(rotation * position);
		return result;
	}

	// 'count' positions in rows and columns 'spacing' apart, around zero.
	public static List<Vector3> QuadFormation(int count, float spacing = 2f)
	{
		List<Vector3> result = new List<Vector3>();
		// For example, count 5 gives side 3, so i = 4 sits at column 1, row 1, which is (0, 0, 0).
		// Rows fill along x first, and count 0 returns an empty list.
		int side = Mathf.CeilToInt(Mathf.Sqrt(count));
		for (int i = 0; i < count; i++)
			result.Add(new Vector3((i % side - (side - 1) * 0.5f) * spacing, 0f, (i / side - (side - 1) * 0.5f) * spacing));
		return result;
	}
}
