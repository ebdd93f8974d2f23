/*
 * Moves an object along a cubic Bezier path over LifeTime seconds while spinning its visual, then
 * snaps it to the end, fires OnGround and disables itself.
 */
using UnityEngine;
using System;

public class ThrowableObject : MonoBehaviour 
{
	public float LifeTime;
    public Shell.ShellPathInfos PathInfos;
    public GameObject Visual;
	public Action<ThrowableObject> OnGround;

	private float m_timer = 0.0f;

	private void FixedUpdate() 
	{
		// Normalized progress: with LifeTime 2 and a 0.02 step, it gains 0.01 per step.
		m_timer += Time.deltaTime / LifeTime;

		if(m_timer < 1.0f)
		{
			transform.position = Vectrosity.VectorLine.GetBezierPoint3D(ref PathInfos.PositionStart, ref PathInfos.AnchorStart, ref PathInfos.PositionEnd, ref PathInfos.AnchorEnd, m_timer);
            Visual.transform.rotation = Quaternion.Euler(30, 45, m_timer * 1000.0f);
        }
		else
		{ 
			if (OnGround != null) 
			{
				OnGround(this);
			}
			m_timer = 1.0f;
            transform.position = PathInfos.PositionEnd;
			Visual.transform.rotation = Quaternion.Euler(30, 45, 0);
			this.enabled = false;
		}

	}


}
