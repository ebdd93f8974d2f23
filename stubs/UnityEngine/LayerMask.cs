// Stand-in for Unity's LayerMask (UnityEngine): Unity's built-in layers plus the project layers the game names
// (their indices are fixed here, from 8, since the project's TagManager is not part of the sources).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_names = new string[32];

		static LayerMask()
		{
			string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
			string[] project = { "Not Walkable", "Avoid", "Camera", "Squad", "Triggerable" };
			Array.Fill(s_names, "");
			builtIn.CopyTo(s_names, 0);
			project.CopyTo(s_names, 8);
		}

		int m_Mask;

		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(s_names, layerName);
		}
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_names[layer] : "";
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l != -1) mask |= 1 << l; }
			return mask;
		}
	}
}
