// Stand-in for Unity's Component (UnityEngine): something attached to a GameObject; forwards lookups to it.
using System;

namespace UnityEngine;

public class Component : Object
{
	[ThreadStatic] internal static GameObject owner;
	internal bool awoken;

	/// <summary>
	/// The GameObject comes from the thread-static owner set when the constructor runs. In Unity,
	/// components are attached only through AddComponent, and one made with new has no GameObject.
	/// </summary>
	public Component() { gameObject = owner; }

	public GameObject gameObject { get; }
	public Transform transform => gameObject?.transform;
	public override string name { get => gameObject?.name; set { if (gameObject is not null) gameObject.name = value; } }

	public T GetComponent<T>() => gameObject.GetComponent<T>();
	public T[] GetComponents<T>() => gameObject.GetComponents<T>();
	public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
	public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

	public Collider collider => gameObject.collider;
	public Renderer renderer => gameObject.renderer;
	public Animation animation => gameObject.animation;
	public Camera camera => gameObject.GetComponent<Camera>();
	public ParticleSystem particleSystem => gameObject.GetComponent<ParticleSystem>();

	public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, null, options);
	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);
}
