// Stand-in for Unity's Renderer (UnityEngine): visibility flag and materials; `material` gives this renderer its own
// copy of the shared material on first use, as Unity does.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_shared = new Material[0];
		bool m_instanced;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get => m_shared.Length > 0 ? m_shared[0] : null;
			set { m_shared = new[] { value }; m_instanced = false; }
		}
		public Material[] sharedMaterials
		{
			get => (Material[])m_shared.Clone();
			set { m_shared = (Material[])value.Clone(); m_instanced = false; }
		}

		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_instanced = true; }
		}
		public Material[] materials
		{
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; m_instanced = true; }
		}

		void Instance()
		{
			if (m_instanced) return;
			m_instanced = true;
			for (int i = 0; i < m_shared.Length; i++)
				if (m_shared[i] != null) m_shared[i] = new Material(m_shared[i]) { name = m_shared[i].name + " (Instance)" };
		}
	}
}
