/*
 * Plain data for one push: direction, start position, phase, hit flag and timer.
 */
using UnityEngine;

public class PushUnit
{
	public enum PushState
	{
		Push,
		Back
	}
	
	public Vector3 	Direction;
	public Vector3 	InitialPosition;
	public PushState State;	
	public bool 	SuperiorHit;
	public float 	Timer;
}
