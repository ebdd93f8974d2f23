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
		Engine.List(this);
	}

	public override string name
	{
		get => base.name;
		set { var old = base.name; base.name = value; Engine.Renamed(this, old); }
	}
	public Transform transform { get; }
	public GameObject gameObject => this;
	/// <summary>
	/// Any string is accepted as a tag here; Unity throws when the tag is not defined in the Tag
	/// Manager.
	/// </summary>
	public string tag { get; set; } = "Untagged";
	public int layer { get; set; }
	public bool activeSelf => active;
	public bool activeInHierarchy => !asset && !destroyed && ActiveChain;
	bool ActiveChain => active && (transform.parentT is null || transform.parentT.gameObject.ActiveChain);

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

	// This object and its descendants (on a prefab too); without includeInactive, only the active ones.
	internal IEnumerable<GameObject> Tree(bool includeInactive) => includeInactive || ActiveChain ? Subtree(includeInactive) : Enumerable.Empty<GameObject>();
	IEnumerable<GameObject> Subtree(bool includeInactive)
	{
		yield return this;
		foreach (var child in transform.children.ToArray())
			if (includeInactive || child.gameObject.active)
				foreach (var g in child.gameObject.Subtree(includeInactive)) yield return g;
	}
	internal Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
	public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
	internal Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
	internal Component GetComponentInParent(Type type)
	{
		for (var t = transform; t is not null; t = t.parentT)
			if (t.gameObject.ActiveChain && t.gameObject.GetComponent(type) is Component c) return c;
		return null;
	}
	public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

	public Collider collider => GetComponent<Collider>();
	public Renderer renderer => GetComponent<Renderer>();
	public Animation animation => GetComponent<Animation>();

	public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
	/// <summary>
	/// Delivers to this object's scripts even while it is inactive, whereas Unity sends no message
	/// to an inactive GameObject.
	/// </summary>
	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		=> Deliver(new[] { this }, methodName, value, options);
	public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		=> Deliver(Tree(false).ToArray(), methodName, value, options);
	void Deliver(GameObject[] targets, string methodName, object value, SendMessageOptions options)
	{
		bool found = false;
		foreach (var m in targets.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray())
			found |= Engine.Send(m, methodName, value == null ? Array.Empty<object>() : new[] { value });
		if (!found && options == SendMessageOptions.RequireReceiver)
			Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
	}

	public static GameObject Find(string name)
	{
		if (!name.Contains('/')) return Engine.FindNamed(name);
		var parts = name.TrimStart('/').Split('/', 2);
		foreach (var g in Engine.objects.Where(g => g.name == parts[0] && !g.destroyed && (!name.StartsWith('/') || g.transform.parentT is null)))
			if (g.transform.Find(parts[1]) is Transform t && t.gameObject.activeInHierarchy) return t.gameObject;
		return null;
	}
	public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
	public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
	/// <summary>
	/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
	/// </summary>
	public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
}
