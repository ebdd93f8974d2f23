// Stand-in for Unity's GameObject (UnityEngine): a named, tagged node holding components; life cycle driven by Engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
	internal readonly List<Component> components = new();
	internal bool active = true, asset, keep;

	public GameObject() : this("New Game Object") { }
	public GameObject(string name)
	{
		this.name = name;
		transform = (Transform)Attach(typeof(Transform));
		Engine.objects.Add(this);
	}

	public Transform transform { get; }
	public GameObject gameObject => this;
	public string tag { get; set; } = "Untagged";
	public int layer { get; set; }
	public bool activeSelf => active;
	public bool activeInHierarchy => active && !asset && !destroyed && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);

	public void SetActive(bool value)
	{
		if (active == value) return;
		bool was = activeInHierarchy;
		active = value;
		if (was == activeInHierarchy) return;
		if (value) Engine.Activate(this); else Engine.Deactivate(this);
	}

	internal Component Attach(Type type)
	{
		var previous = Component.owner;
		Component.owner = this;
		try { var c = (Component)Activator.CreateInstance(type, true); components.Add(c); return c; }
		finally { Component.owner = previous; }
	}

	public Component AddComponent(Type type)
	{
		var c = Attach(type);
		if (activeInHierarchy) Engine.Wake(c);
		return c;
	}
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

	internal Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
	public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
	internal Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
	public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

	internal IEnumerable<GameObject> Tree(bool includeInactive)
	{
		if (!includeInactive && !activeInHierarchy) yield break;
		yield return this;
		foreach (var child in transform.children.ToArray())
			foreach (var g in child.gameObject.Tree(includeInactive)) yield return g;
	}
	internal Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
	public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
	internal Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
	internal Component GetComponentInParent(Type type)
	{
		for (var t = transform; t is not null; t = t.parentT)
			if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(type) is Component c) return c;
		return null;
	}
	public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

	public Collider collider => GetComponent<Collider>();
	public Renderer renderer => GetComponent<Renderer>();
	public Animation animation => GetComponent<Animation>();

	public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
	{
		bool found = false;
		foreach (var m in components.OfType<MonoBehaviour>().ToArray())
			found |= Engine.Send(m, methodName, value == null ? Array.Empty<object>() : new[] { value });
		if (!found && options == SendMessageOptions.RequireReceiver)
			Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
	}
	public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
	{
		foreach (var g in Tree(false).ToArray()) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
	}

	public static GameObject Find(string name)
	{
		if (!name.Contains('/')) return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		var parts = name.TrimStart('/').Split('/', 2);
		foreach (var g in Engine.LiveObjects().Where(g => g.name == parts[0] && (!name.StartsWith('/') || g.transform.parentT is null)))
			if (g.transform.Find(parts[1]) is Transform t && t.gameObject.activeInHierarchy) return t.gameObject;
		return null;
	}
	public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
	public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
	public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
}
