/*
 * Runs delayed jumps of a warning object's Timer animation: LaunchCoroutine waits, then plays it
 * from time 31 at speed 90, and StopPause waits, then plays from 111 at speed 40. Both start
 * coroutines on this component, so it needs an active GameObject.
 */
using UnityEngine;
using System.Collections;

public class CanonCoroutine : MonoBehaviour
{
	public CanonCoroutine()
	{
	}

	public void Start()
	{
	}

	IEnumerator Coroutine(float time, GameObject warningObject)
	{
		yield return new WaitForSeconds(time);
		warningObject.animation["Timer"].time = 31;
		warningObject.animation["Timer"].speed = 90;
		warningObject.animation.Play("Timer");
	}

	public void LaunchCoroutine(float time, GameObject warningObject)
	{
		StartCoroutine(Coroutine(time, warningObject));
	}

	public IEnumerator StopPauseCoroutine(float time, GameObject warningObject)
	{
		yield return new WaitForSeconds(time);
		warningObject.animation["Timer"].time = 111;
		warningObject.animation["Timer"].speed = 40;
		warningObject.animation.Play("Timer");
	}

	public void StopPause(float time, GameObject warningObject)
	{
		StartCoroutine(StopPauseCoroutine(time, warningObject));
	}
}
