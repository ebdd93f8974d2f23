// Stand-in for Unity's Object (UnityEngine): base of engine objects; a destroyed object compares equal to null.
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public class Object
{
	internal bool destroyed;
	string objectName = "";

	public virtual string name { get => objectName; set => objectName = value; }
	public HideFlags hideFlags { get; set; }
	public override string ToString() => name + " (" + GetType().FullName + ")";

	internal static bool Alive(Object o) => o is not null && !o.destroyed;
	public static implicit operator bool(Object o) => Alive(o);
	public static bool operator ==(Object a, Object b)
	{
		bool aNull = !Alive(a), bNull = !Alive(b);
		return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
	}
	public static bool operator !=(Object a, Object b) => !(a == b);
	public override bool Equals(object other) => other is Object o ? this == o : other is null && !Alive(this);
	public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

	public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
	public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
	public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
	public static void DontDestroyOnLoad(Object target)
	{
		var go = target as GameObject ?? (target as Component)?.gameObject;
		if (Alive(go)) go.transform.root.gameObject.keep = true;
	}

	public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);

	public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
	public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
	/// <summary>
	/// Asking for GameObject or any base type of it, Object included, gives only active
	/// GameObjects, while Unity's search for Object also returns components and other loaded
	/// objects.
	/// </summary>
	public static Object[] FindObjectsOfType(Type type) => type.IsAssignableFrom(typeof(GameObject))
		? Engine.LiveObjects().Where(g => g.activeInHierarchy).ToArray<Object>()
		: Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray<Object>();
	public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
}
