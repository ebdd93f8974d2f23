// Stand-in engine loop (not Unity API): scene/prefab registries, the frame step (life cycle, coroutines, invokes,
// destroys, scene loads) and Reset, driven by the host program and the tests.
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
	internal sealed class Invocation
	{
		internal readonly MonoBehaviour owner; internal readonly string method; internal float at; internal readonly float rate;
		internal Invocation(MonoBehaviour owner, string method, float at, float rate) { this.owner = owner; this.method = method; this.at = at; this.rate = rate; }
	}

	internal static readonly List<GameObject> objects = new();
	static readonly Dictionary<string, List<GameObject>> byName = new();
	internal static readonly List<Invocation> invokes = new();
	static readonly List<Coroutine> coroutines = new();
	static readonly List<(Object obj, float at)> doomed = new();
	static readonly Dictionary<string, Action> scenes = new();
	static readonly List<string> sceneOrder = new();
	static readonly Dictionary<string, Func<Object>> prefabs = new(StringComparer.OrdinalIgnoreCase);
	static readonly Dictionary<string, Object> prefabCache = new(StringComparer.OrdinalIgnoreCase);
	static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();
	internal static readonly List<AsyncOperation> loads = new();
	static readonly List<(string scene, bool additive)> pendingLoads = new();
	static int suspend;
	static bool inFrame, loading;
	static float fixedAccum;

	/// Messages of Debug.LogError and Debug.LogException since the last Reset (for tests).
	public static readonly List<string> Errors = new();

	public static void RegisterScene(string name, Action build)
	{
		if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
		scenes[name] = build;
	}
	public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[PrefabKey(path)] = build;
	/// Other assets that Resources.Load(path) must find without a type (textures, materials...).
	public static void RegisterAsset(string path, Func<Object> build) => prefabs[PrefabKey(path)] = build;

	public static void Run(int frames, float dt = 1f / 30f) { for (int i = 0; i < frames; i++) Step(dt); }

	public static void Step(float deltaTime)
	{
		inFrame = true;
		try
		{
			Time.BeginFrame(deltaTime);
			RunStarts();
			float dt = Time.deltaTime;
			fixedAccum += dt;
			for (int n = 0; fixedAccum >= Time.fixedDeltaTime; n++)
			{
				// Runs at most eight FixedUpdate calls per Step and then drops the leftover time.
				// With dt 0.5 and a 0.02 fixed step, only 8 of the 25 due steps run. Unity bounds
				// this catch-up with Time.maximumDeltaTime, not with a step count.
				if (n == 8) { fixedAccum = 0f; break; }
				fixedAccum -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
			}
			Time.deltaTime = dt;
			RunStarts();
			Broadcast("Update");
			RunInvokes();
			RunCoroutines(false);
			Physics.Step();
			Broadcast("LateUpdate");
			AdvanceLoads();
			RunCoroutines(true);
			foreach (var d in doomed.ToArray())
				if (d.at <= Time.time) { doomed.Remove(d); DestroyNow(d.obj); }
			inFrame = false;
			RunPendingLoads();
			Input.EndFrame();
		}
		finally { inFrame = false; }
	}

	public static void Reset()
	{
		foreach (var g in objects.Concat(prefabCache.Values.OfType<GameObject>()).SelectMany(g => g.Tree(true)).ToList())
		{
			g.destroyed = true;
			foreach (var c in g.components) c.destroyed = true;
		}
		objects.Clear(); byName.Clear(); invokes.Clear(); coroutines.Clear(); doomed.Clear(); scenes.Clear(); sceneOrder.Clear();
		prefabs.Clear(); prefabCache.Clear(); loads.Clear(); pendingLoads.Clear(); Errors.Clear();
		suspend = 0; fixedAccum = 0f; loading = false;
		Camera.all.Clear();
		Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.Reset(); Resources.Reset();
	}

	internal static IEnumerable<GameObject> LiveObjects() => objects.ToArray().Where(g => !g.destroyed);
	internal static void List(GameObject g) { objects.Add(g); Named(g.name).Add(g); }
	static void Unlist(GameObject g) { objects.Remove(g); Named(g.name).Remove(g); }
	static List<GameObject> Named(string name) => byName.TryGetValue(name ?? "", out var l) ? l : byName[name ?? ""] = new();
	internal static void Renamed(GameObject g, string old)
	{
		if (!Named(old).Remove(g)) return;
		Named(g.name).Add(g);
	}
	internal static GameObject FindNamed(string name)
	{
		foreach (var g in Named(name)) if (g.activeInHierarchy) return g;
		return null;
	}

	static IEnumerable<MonoBehaviour> Behaviours() =>
		LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();

	static void Broadcast(string message)
	{
		foreach (var m in Behaviours().ToArray())
			if (m.started && m.isActiveAndEnabled && !m.destroyed) Send(m, message);
	}

	static void RunStarts()
	{
		for (bool any = true; any;)
		{
			any = false;
			foreach (var m in Behaviours().ToArray())
				if (!m.started && m.awoken && m.isActiveAndEnabled && !m.destroyed) { m.started = any = true; Send(m, "Start"); }
		}
	}

	// ---- messages ----
	internal static MethodInfo FindMethod(Type type, string name, int argCount)
	{
		if (methods.TryGetValue((type, name, argCount), out var found)) return found;
		for (var k = type; k != null && found == null && k.Assembly != typeof(Engine).Assembly; k = k.BaseType)
		{
			var all = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1).ToList();
			found = all.FirstOrDefault(x => x.GetParameters().Length == argCount) ?? all.FirstOrDefault();
		}
		return methods[(type, name, argCount)] = found;
	}

	internal static bool Send(Component target, string name, params object[] args)
	{
		var m = FindMethod(target.GetType(), name, args.Length);
		if (m == null) return false;
		var ps = m.GetParameters();
		object[] a = ps.Length == 0 ? null : new[] { args.Length > 0 ? args[0] : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
		try
		{
			if (m.Invoke(target, a) is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
		}
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		catch (ArgumentException e) { Debug.LogException(e); }
		return true;
	}

	// ---- life cycle ----
	internal static void Wake(Component c)
	{
		if (suspend > 0 || c.destroyed || c.gameObject is null || !c.gameObject.activeInHierarchy) return;
		if (!c.awoken) { c.awoken = true; if (c is MonoBehaviour) Send(c, "Awake"); }
		if (c is Behaviour b && b.enabledField && !b.onEnabled && !b.destroyed && b.gameObject.activeInHierarchy)
		{
			b.onEnabled = true;
			if (b is MonoBehaviour) Send(b, "OnEnable");
		}
	}

	internal static void Disable(Behaviour b)
	{
		if (b is null || !b.onEnabled) return;
		b.onEnabled = false;
		if (b is MonoBehaviour) Send(b, "OnDisable");
	}

	internal static void Activate(GameObject g)
	{
		if (suspend > 0 || !g.activeInHierarchy) return;
		foreach (var c in g.components.ToArray()) Wake(c);
		foreach (var t in g.transform.children.ToArray()) if (t.gameObject.active) Activate(t.gameObject);
	}

	internal static void Deactivate(GameObject g)
	{
		foreach (var c in g.components.ToArray())
		{
			Disable(c as Behaviour);
			if (c is MonoBehaviour m) StopCoroutines(x => x.owner == m);
		}
		foreach (var t in g.transform.children.ToArray()) if (t.gameObject.active) Deactivate(t.gameObject);
	}

	static void WakeAll()
	{
		foreach (var g in LiveObjects().ToArray())
			if (g.activeInHierarchy) foreach (var c in g.components.ToArray()) Wake(c);
	}

	internal static void Destroy(Object obj, float t)
	{
		if (!Object.Alive(obj)) return;
		// Outside Engine.Step, a zero-delay Destroy removes the object at once, whereas Unity
		// always defers destruction until after the current Update loop. Inside a frame, the
		// object goes at the end of this Step, after LateUpdate and the end-of-frame coroutines.
		if (!inFrame && t <= 0f) DestroyNow(obj);
		else doomed.Add((obj, Time.time + t));
	}

	internal static void DestroyNow(Object obj)
	{
		if (!Object.Alive(obj)) return;
		switch (obj)
		{
			case GameObject g:
				if (g.asset) { Debug.LogError("Destroying assets is not permitted: " + g.name); return; }
				Deactivate(g);
				foreach (var t in g.transform.children.ToArray()) DestroyNow(t.gameObject);
				foreach (var c in g.components.ToArray()) if (c is MonoBehaviour m && m.awoken && !m.destroyed) Send(m, "OnDestroy");
				foreach (var c in g.components) { c.destroyed = true; Forget(c); }
				g.transform.parentT?.children.Remove(g.transform);
				g.destroyed = true;
				Unlist(g);
				break;
			case Transform:
				Debug.LogError("Can't destroy Transform component of " + obj.name);
				break;
			case Component c:
				Disable(c as Behaviour);
				if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
				c.destroyed = true;
				c.gameObject?.components.Remove(c);
				Forget(c);
				break;
			default:
				obj.destroyed = true;
				break;
		}
	}

	static void Forget(Component c)
	{
		if (c is not MonoBehaviour m) return;
		StopCoroutines(x => x.owner == m);
		invokes.RemoveAll(i => i.owner == m);
	}

	// ---- Instantiate ----
	internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
	{
		if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
		var src = original as GameObject ?? (original as Component)?.gameObject;
		if (src is null)
		{
			var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		GameObject clone;
		suspend++;
		try
		{
			clone = CloneTree(src, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c && c is not Transform) CopyFields(c, (Component)pair.Value, map);
		}
		finally { suspend--; }
		clone.name = src.name + "(Clone)";
		clone.transform.localPosition = position ?? src.transform.position;
		clone.transform.localRotation = rotation ?? src.transform.rotation;
		Activate(clone);
		return (Object)map[original];
	}

	static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
	{
		var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
		var st = src.transform; var gt = g.transform;
		map[src] = g; map[st] = gt;
		gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
		foreach (var c in src.components.ToArray())
			if (c is not Transform && !c.destroyed) map[c] = g.Attach(c.GetType());
		foreach (var child in st.children)
		{
			var cg = CloneTree(child.gameObject, map);
			cg.transform.parentT = gt;
			gt.children.Add(cg.transform);
		}
		return g;
	}

	static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
	{
		if (src is Behaviour sb) ((Behaviour)dst).enabledField = sb.enabledField;
		// Private fields without [SerializeField] are copied too; only [NonSerialized] and
		// delegate fields are skipped. Unity's Instantiate copies serialized fields alone and
		// leaves the rest as the new component's field initializers and constructor set them.
		for (var k = src.GetType(); k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
			foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
					f.SetValue(dst, Remap(f.GetValue(src), map, f.IsPublic || f.IsDefined(typeof(SerializeField))));
	}

	// deep: the field is one Unity serializes (public or [SerializeField]), so [Serializable] classes in it are copied by value.
	static object Remap(object v, Dictionary<object, object> map, bool deep = false)
	{
		if (v is null) return null;
		if (map.TryGetValue(v, out var r)) return r;
		if (v is Array a)
		{
			var b = (Array)a.Clone();
			if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < b.Length; i++) b.SetValue(Remap(b.GetValue(i), map, deep), i);
			return b;
		}
		if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
		{
			var l = (IList)Activator.CreateInstance(v.GetType());
			foreach (var e in list) l.Add(Remap(e, map, deep));
			return l;
		}
		var t = v.GetType();
		if (deep && t.IsSerializable && t.IsClass && v is not string && v is not Object && v is not Delegate)
		{
			// A [Serializable] class is serialized by value with its component, as Unity does: a deep copy.
			var copy = RuntimeHelpers.GetUninitializedObject(t);
			map[v] = copy;
			for (var k = t; k != null && k != typeof(object); k = k.BaseType)
				foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, Remap(f.GetValue(v), map, true));
			return copy;
		}
		return v;
	}

	// ---- coroutines and invokes ----
	internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
	{
		if (routine == null) return null;
		if (!owner.gameObject.activeInHierarchy)
		{
			Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
			return null;
		}
		var c = new Coroutine(owner, routine, methodName);
		coroutines.Add(c);
		Advance(c);
		return c;
	}

	internal static void StopCoroutines(Func<Coroutine, bool> which)
	{
		foreach (var c in coroutines) if (which(c)) c.done = true;
	}

	static void Advance(Coroutine c)
	{
		while (!c.done && c.stack.Count > 0)
		{
			var top = c.stack.Peek();
			bool more;
			try { more = top.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); break; }
			if (c.done) return;
			if (!more) { c.stack.Pop(); continue; }
			var y = top.Current;
			if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
			c.wait = y;
			c.frame = Time.frameCount;
			if (y is WaitForSeconds w) c.wakeAt = Time.time + w.seconds;
			return;
		}
		c.done = true;
		foreach (var w in coroutines.ToArray()) if (!w.done && ReferenceEquals(w.wait, c)) Advance(w);
	}

	static void RunCoroutines(bool endOfFrame)
	{
		foreach (var c in coroutines.ToArray())
		{
			if (c.done) continue;
			if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
			bool ready = c.wait is WaitForEndOfFrame ? endOfFrame : !endOfFrame && Time.frameCount > c.frame && c.wait switch
			{
				WaitForSeconds => Time.time >= c.wakeAt,
				Coroutine other => other.done,
				AsyncOperation op => op.isDone,
				_ => true,
			};
			if (ready) Advance(c);
		}
		coroutines.RemoveAll(c => c.done);
	}

	static void RunInvokes()
	{
		foreach (var i in invokes.ToArray())
		{
			if (!invokes.Contains(i) || i.at > Time.time) continue;
			if (!Object.Alive(i.owner)) { invokes.Remove(i); continue; }
			if (!i.owner.gameObject.activeInHierarchy) continue;
			if (i.rate > 0f) i.at += i.rate; else invokes.Remove(i);
			Send(i.owner, i.method);
		}
	}

	// ---- scenes ----
	internal static bool HasScene(string name) => name != null && scenes.ContainsKey(name);
	internal static int SceneIndex(string name) => sceneOrder.IndexOf(name);

	internal static void RequestLoad(string name, bool additive)
	{
		if (!HasScene(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
		pendingLoads.Add((name, additive));
		if (!inFrame) RunPendingLoads();
	}

	static void RunPendingLoads()
	{
		if (loading) return;
		loading = true;
		try
		{
			while (pendingLoads.Count > 0)
			{
				var l = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadScene(l.scene, l.additive);
			}
		}
		finally { loading = false; }
	}

	internal static void LoadScene(string name, bool additive)
	{
		if (!additive)
		{
			// The scene's objects go last-made first: what play spawned goes before the scene's own managers.
			foreach (var g in LiveObjects().Where(g => g.transform.parentT is null && !g.keep).Reverse().ToArray()) DestroyNow(g);
			Application.SetLoaded(name);
			Time.levelStart = Time.time;
		}
		suspend++;
		try { scenes[name](); }
		catch (Exception e) { Debug.LogException(e); }
		finally { suspend--; }
		WakeAll();
		if (!additive) foreach (var m in Behaviours().ToArray()) Send(m, "OnLevelWasLoaded", SceneIndex(name));
	}

	static void AdvanceLoads()
	{
		if (loads.Count == 0) return;
		var op = loads[0];
		// Progress rises a fixed 0.3 per Step, and only the first queued load advances. A load
		// with activation allowed therefore activates on its third pass: 0.3, then 0.6, then
		// capped at 0.9. In Unity, progress follows the real loading work.
		op.progress = Math.Min(0.9f, op.progress + 0.3f);
		if (op.progress < 0.9f || !op.allowSceneActivation) return;
		loads.RemoveAt(0);
		LoadScene(op.scene, op.additive);
		op.progress = 1f;
		op.isDone = true;
	}

	// ---- prefabs ----
	static string PrefabKey(string path)
	{
		path = path.Replace('\\', '/').TrimStart('/');
		return path.StartsWith("Resources/", StringComparison.OrdinalIgnoreCase) ? path.Substring(10) : path;
	}

	internal static Object Asset(string path)
	{
		path = PrefabKey(path);
		if (prefabCache.TryGetValue(path, out var asset)) return asset;
		if (!prefabs.TryGetValue(path, out var build)) return null;
		suspend++;
		try { asset = build(); }
		catch (Exception e) { Debug.LogException(e); asset = null; }
		finally { suspend--; }
		if (asset is not null) asset.name = path.Substring(path.LastIndexOf('/') + 1);
		if (asset is GameObject g) foreach (var x in g.Tree(true).ToArray()) { x.asset = true; Unlist(x); }
		return prefabCache[path] = asset;
	}
}
