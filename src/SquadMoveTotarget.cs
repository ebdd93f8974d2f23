/*
 * Moves the owning squad, in its last formation, toward its TargetSquad's first unit and
 * DistanceContinueMove beyond it along the approach line. The destination is chosen once after
 * construction or Reset, and later updates return Running until CurrentlyMoving is zero. With
 * LimitToRectangle set, spawn points A, B and C form a parallelogram with corner A and edges AB
 * and AC. LimitToRect pulls a destination outside it back toward the start.
 */
using System;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadMoveTotarget : BehaviorNode
{
	public float DistanceContinueMove; 
	public bool LimitToRectangle;
	public string A;
	public string B;
	public string C;
	private bool m_isInitialized;
	private Vector3 m_destination;
	private Vector3 m_a;
	private Vector3 m_b;
	private Vector3 m_c;


	public override Vector2 EditorSize
	{
		get
		{
			return new Vector2(250,120);
		}
	}

	protected override NodeState UpdateInternal()
	{
		Squad thisSquad = CurrentOwner as Squad;

		if (m_isInitialized == false)
		{

			if (LimitToRectangle)
			{
				m_a = GameplayHelper.GetSpawnPoint(A).position;
				m_b = GameplayHelper.GetSpawnPoint(B).position;
				m_c = GameplayHelper.GetSpawnPoint(C).position;
			}
			
			m_destination = thisSquad.TargetSquad.FirstUnit.Position;
			
			Vector3 direction = m_destination - thisSquad.FirstUnit.Position;
			direction.Normalize();
			Vector3 finalDestination = m_destination + direction*DistanceContinueMove;

			if (LimitToRectangle)
			{
				finalDestination = LimitToRect(finalDestination, thisSquad.Units[0].Position);
			}

			SoldiersManager.Instance.MoveSquadLastFormation(thisSquad, finalDestination);
			m_isInitialized = true;

			return NodeState.Running;
		}

		return  (thisSquad.CurrentlyMoving == 0 ? NodeState.Success  : NodeState.Running);
	}

	public override void Reset()
	{
		m_isInitialized = false;
	}

	
	protected override BehaviorNode CopyInternal()
	{
		var result = new SquadMoveTotarget {DistanceContinueMove = DistanceContinueMove};
		result.LimitToRectangle = LimitToRectangle;
		result.A = A;
		result.B = B;
		result.C = C;

		return result;
	}
	
	private Vector3 LimitToRect(Vector3 destination,Vector3 initialPosition)
	{
		// ratioAB and ratioAC are the destination's coordinates along AB and AC, measured in edge
		// lengths; the point is inside when both lie in [0,1]. With A at the origin, B at
		// (10,0,0), C at (0,0,10) and a destination of (15,0,5), they are 1.5 and 0.5.
		float ratioAB = Vector3.Dot(destination - m_a, m_b - m_a )/ (m_b - m_a).magnitude/ (m_b - m_a).magnitude;
		float ratioAC = Vector3.Dot(destination - m_a, m_c - m_a )/ (m_c - m_a).magnitude/ (m_c - m_a).magnitude;
		float ratio  = 0; 
		if (ratioAB < 0 || ratioAB > 1 || ratioAC < 0 || ratioAC > 1)
		{
			// Each case picks the edge or edges the point lies past; when there are two, the
			// smaller crossing fraction is kept.
			if (ratioAB < 0 && ratioAC <0)
			{
				ratio = Math.Min(calc(m_a,m_b,destination,initialPosition) , calc(m_a,m_c,destination,initialPosition));
			}
			if (ratioAB >= 0 && ratioAB <=1 && ratioAC < 0)
			{
				ratio = calc(m_a,m_b,destination,initialPosition);
			}
			if (ratioAB >1 && ratioAC < 0)
			{
				ratio = Math.Min(calc(m_a,m_b,destination,initialPosition) , calc(m_b,m_b + (m_c-m_a),destination,initialPosition));
			}
			if (ratioAB >1 && ratioAC >=0 && ratioAC <=1)
			{
				ratio = calc(m_b,m_b + (m_c-m_a),destination,initialPosition);
			}
			if (ratioAB >1 && ratioAC >1)
			{
				ratio = Math.Min( calc(m_c,m_b + (m_c-m_a),destination,initialPosition) ,calc(m_b,m_b + (m_c-m_a),destination,initialPosition) );
			}
			if (ratioAC >1 && ratioAB <= 1 && ratioAB >= 0)
			{
				ratio = calc(m_c,m_c+(m_b-m_a),destination,initialPosition);
			}
			if (ratioAB <0 && ratioAC > 1)
			{
				ratio = Math.Min(calc(m_c,m_c+(m_b-m_a),destination,initialPosition),calc(m_a,m_c,destination,initialPosition));
			}
			if (ratioAB <0 && ratioAC >= 0 && ratioAC <=1)
			{
				ratio = calc(m_a,m_c,destination,initialPosition);
			}
			// The start moves by ratio along the path and then 10 more units: from (5,0,5) toward
			// (15,0,5), crossing the x=10 edge gives a ratio of 0.5 and a result of (20,0,5).
			return initialPosition + (destination-initialPosition)*ratio + (destination-initialPosition).normalized*10.0f;
			
		}
		return destination;
		
	}
	
	/// <summary>
	/// Returns the fraction along the line from initialPosition to dest where that line meets the
	/// line through a and b, using X and Z only. Lines that are parallel in XZ give a zero
	/// denominator and an infinite or NaN result.
	/// </summary>
	private float calc(Vector3 a,Vector3 b, Vector3 dest,Vector3 initialPosition)
	{
		float numerator = (a.z - initialPosition.z)*(b.x - a.x) + (initialPosition.x - a.x)*(b.z - a.z);
		float denominator = (dest.z - initialPosition.z)*(b.x - a.x) - ( dest.x - initialPosition.x)*(b.z - a.z);
		return numerator/denominator;
	}

}
