// Stand-in for Unity's Material (UnityEngine): a shader and the property values set on it (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Property values are kept per name whether or not the shader declares that property, since no
	/// shader code is read; a name never set reads back as a zero colour, 0, null or a zero offset.
	/// </summary>
	public class Material : Object
	{
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var kv in source.m_colors) m_colors[kv.Key] = kv.Value;
			foreach (var kv in source.m_floats) m_floats[kv.Key] = kv.Value;
			foreach (var kv in source.m_textures) m_textures[kv.Key] = kv.Value;
			foreach (var kv in source.m_offsets) m_offsets[kv.Key] = kv.Value;
		}
		// Unity 4 built a material from shader source text; the shader is named from its "Shader \"name\"" header.
		public Material(string contents)
		{
			// When the text holds no quoted name, the whole text is passed to Shader.Find; nothing
			// is compiled.
			int start = contents.IndexOf('"') + 1, end = start > 0 ? contents.IndexOf('"', start) : -1;
			shader = Shader.Find(end > start ? contents.Substring(start, end - start).Trim() : contents);
			name = "";
		}

		public Shader shader { get; set; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void SetColor(string propertyName, Color color) => m_colors[propertyName] = color;
		public Color GetColor(string propertyName) => m_colors.TryGetValue(propertyName, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
		public void SetFloat(string propertyName, float value) => m_floats[propertyName] = value;
		public float GetFloat(string propertyName) => m_floats.TryGetValue(propertyName, out float f) ? f : 0f;
		public void SetTexture(string propertyName, Texture texture) => m_textures[propertyName] = texture;
		public Texture GetTexture(string propertyName) => m_textures.TryGetValue(propertyName, out Texture t) ? t : null;
		public void SetTextureOffset(string propertyName, Vector2 offset) => m_offsets[propertyName] = offset;
		public Vector2 GetTextureOffset(string propertyName) => m_offsets.TryGetValue(propertyName, out Vector2 o) ? o : Vector2.zero;
	}
}
