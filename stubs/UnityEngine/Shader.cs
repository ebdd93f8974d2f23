// Stand-in for Unity's Shader (UnityEngine): a named handle; no shader code runs.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		internal Shader(string name) { this.name = name; }

		public static Shader Find(string name)
		{
			if (!s_shaders.TryGetValue(name, out Shader shader) || shader == null) s_shaders[name] = shader = new Shader(name);
			return shader;
		}
	}
}
