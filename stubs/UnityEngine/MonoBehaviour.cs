// Stand-in for Unity's MonoBehaviour (UnityEngine): game scripts; messages (Awake, Start, Update...) are found by name like Unity.
using System.Collections;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
	internal bool started;

	public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
	public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
	public Coroutine StartCoroutine(string methodName, object value)
	{
		var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
		if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + name); return null; }
		return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
	}
	public void StopCoroutine(string methodName) => Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName);

	public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, -1f));
}
