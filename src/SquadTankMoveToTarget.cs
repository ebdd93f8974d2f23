/*
 * Moves the squad toward its target squad's first unit, overshooting by DistanceContinueMove and
 * possibly stopping short at a camera-layer collider. The first tick sets up the move and the
 * looping sound and returns Running; later ticks shape the unit's speed over time and succeed once
 * the squad stops moving.
 */
using UnityEngine;

/// <summary>
/// Make the tank go to target.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadTankMoveToTarget : BehaviorNode
{
    public float DistanceContinueMove;
    public float Speed;
    public float TimeAccelerating;
    public float TimeDecelerating;

    #region OnInspector variables.
    /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize { get { return new Vector2(240, 100); } }

    public override Color Color { get { return Color.red; } }
    #endregion

    private Squad m_squad;
    private GenericUnit m_unit;
    private float m_timer;
    private float m_speed;
    private float m_deceleratingTime;
    private float m_lastTime;
    private string m_moveSoundName;
    private bool m_isInitialized;
    private Vector3 m_destination;

    /// <summary>
    /// Update Block
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        if (!m_isInitialized)
        {
            Initialise();
            // Registers the sound name only once, so repeated runs add no duplicates.
            if(!m_unit.LoopingSounds.Contains(m_moveSoundName))
            {
                m_unit.LoopingSounds.Add(m_moveSoundName);
            }
            AudioController.Play(m_moveSoundName);
            return NodeState.Running;
        }

        // Elapsed time since the previous tick; m_lastTime is first set at the end of Initialise.
        m_timer += (Time.time - m_lastTime);
        m_lastTime = Time.time;

        if(m_timer < TimeAccelerating)
        {
            // Example: Speed 10, TimeAccelerating 2, m_timer 0.5 gives speed 2.5.
            m_speed = Mathf.Lerp(0, Speed, m_timer / TimeAccelerating);
        }
        else if(m_timer > m_deceleratingTime)
        {
            // Lerp clamps its factor, so after TimeDecelerating more seconds the speed stays at
            // 0.8 × Speed; halfway, with Speed 10, it is 9.
            m_speed = Mathf.Lerp(Speed, Speed * 0.8f, (m_timer - m_deceleratingTime) / TimeDecelerating);
        }
        else
        {
            m_speed = Speed;
        }

        m_unit.Speed = m_speed;

        if (m_squad.CurrentlyMoving == 0)
        {
            AudioController.Stop(m_moveSoundName);
            return NodeState.Success;
        }

        return NodeState.Running;
    }

    private void Initialise()
    {
        m_squad = CurrentOwner as Squad;
        m_unit = m_squad.FirstUnit as GenericUnit;

        m_moveSoundName = "Fol_Veh_Rototank0" + m_unit.Level + "_Run_Lp";

        m_destination = m_squad.TargetSquad.FirstUnit.Position;

        Vector3 direction = m_destination - m_unit.Position;

        // Time to cover the straight distance at full Speed, minus the slow-down time; distance
        // 30, Speed 10, TimeDecelerating 1 gives 2. The overshoot added next is not included.
        m_deceleratingTime = direction.magnitude / Speed - TimeDecelerating;

        m_destination += direction.normalized * DistanceContinueMove;
        
        float distToTarget = (m_destination - m_unit.Position).magnitude;
        Ray ray = new Ray(m_unit.Position, direction);
        // The sphere cast uses the distance before the overshoot as its length.
        RaycastHit[] hits = Physics.SphereCastAll(ray, 0.2f, direction.magnitude, 1 << LayerMask.NameToLayer("Camera"));

        if (hits.Length > 0)
        {
            RaycastHit closest = UI.GetClosestHit(hits);

            CameraCollider coll = closest.transform.GetComponent<CameraCollider>();

            // Only colliders whose NormalDirection points the same way as the hit normal shorten
            // the move.
            if (coll != null && Vector3.Dot(coll.NormalDirection,closest.normal) > 0)
            {
                Vector3 point = closest.point;
                // The allowed length is the distance to the hit plus 1.2 × the main camera's
                // orthographic size; the destination is clamped only when farther.
                float length = ((point - m_unit.Position).magnitude + (Camera.main.orthographicSize * 1.2f));

                if(distToTarget > length)
                {
                    m_destination = m_unit.Position + direction.normalized * (length);
                }

                Debug.DrawRay(m_destination, Vector3.up, Color.green, 5);
            }
        }

        SoldiersManager.Instance.MoveSquadLastFormation(m_squad, m_destination);
        m_lastTime = Time.time;
        m_isInitialized = true;
    }
    public override void Reset()
    {
        // Clearing the flag and timer makes the next tick pick a new destination and restart the
        // speed ramp from zero.
        m_isInitialized = false;
        m_timer = 0;
    }

    /// <summary>
    /// Create a copy of the current node.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var clone = new SquadTankMoveToTarget()
        {
            DistanceContinueMove = this.DistanceContinueMove,
            Speed = this.Speed,
            TimeAccelerating = this.TimeAccelerating,
            TimeDecelerating = this.TimeDecelerating,
        };
        return clone;
    }
}
