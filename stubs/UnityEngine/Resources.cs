// Stand-in for Unity's Resources (UnityEngine): text assets from the Resources folder beside the program, prefabs from
// Engine.RegisterPrefab/RegisterAsset builders, and placeholder objects (named after the path) for other asset types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public static class Resources
{
	static readonly string[] textExtensions = { ".xml", ".txt", ".csv", ".json", ".bytes" };
	static Dictionary<string, string> files;
	static readonly Dictionary<(string, Type), Object> placeholders = new();

	public static Object Load(string path) => Load(path, typeof(Object));
	public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
	public static Object Load(string path, Type systemTypeInstance)
	{
		path = path.Replace('\\', '/').Trim('/');
		var type = systemTypeInstance ?? typeof(Object);
		var registered = Engine.Asset(path);
		if (type.IsInstanceOfType(registered)) return registered;
		if (registered is GameObject prefab && typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
		if (type.IsAssignableFrom(typeof(TextAsset)) && File(path) is string file)
			return new TextAsset(Path.GetFileName(path), System.IO.File.ReadAllBytes(file));
		if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			return null;
		if (!placeholders.TryGetValue((path, type), out var asset))
		{
			foreach (var ctor in type.GetConstructors().OrderBy(c => c.GetParameters().Length))
				try { asset = (Object)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()); break; }
				catch (Exception) { }
			asset ??= (Object)RuntimeHelpers.GetUninitializedObject(type);
			asset.name = Path.GetFileName(path);
			placeholders[(path, type)] = asset;
		}
		return asset;
	}

	/// <summary>
	/// The asset is loaded synchronously before the request is made.
	/// </summary>
	public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));
	/// <summary>
	/// Does nothing here, while Unity frees the asset so it is loaded again on next use.
	/// </summary>
	public static void UnloadAsset(Object assetToUnload) { }
	/// <summary>
	/// Frees nothing and reports completion at once, unlike Unity's asynchronous unload.
	/// </summary>
	public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };

	static string File(string path)
	{
		if (files == null)
		{
			files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			var root = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (Directory.Exists(root))
				foreach (var f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).Where(f => textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())))
					files.TryAdd(Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/'), f);
		}
		return files.TryGetValue(path, out var file) ? file : null;
	}

	internal static void Reset() { files = null; placeholders.Clear(); }
}
