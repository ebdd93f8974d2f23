// Stand-in for Unity's Coroutine, YieldInstruction, WaitForSeconds and WaitForEndOfFrame (UnityEngine): run by Engine each frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
	internal readonly MonoBehaviour owner;
	internal readonly string methodName;
	internal readonly Stack<IEnumerator> stack = new();
	internal object wait;
	internal float wakeAt;
	internal int frame;
	internal bool done;

	internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
	{
		this.owner = owner; this.methodName = methodName;
		stack.Push(routine);
	}
}

public sealed class WaitForSeconds : YieldInstruction
{
	internal readonly float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForEndOfFrame : YieldInstruction { }
