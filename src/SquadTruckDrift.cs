/*
 * Drives the first truck of the owning squad in a straight line while it swings toward a point
 * beside a reference transform. The reference transform and a side sign come from the node's input
 * objects, in the layout that SquadTruckManeuver and SquadTruckWarn add. On each update the node
 * re-aims, sets the speed, probes ahead for blocking geometry and either stops the truck or turns
 * it by at most one step, and it always returns Success. The owner lookup is cached on the first
 * update and redone after Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
[CategorizeClass( "Micro/SquadAction")]
public class SquadTruckDrift : BehaviorNode, IInableBehavior
{
    /// <summary>
    /// Turn rate scale; each update turns by deltaTime × 180 × TurnSpeed degrees.
    /// </summary>
    public float TurnSpeed = 0.1f;
    public float MoveSpeed = 10f;

    /// <summary>
    /// When positive, speed drops by this amount on every update instead of being set to MoveSpeed.
    /// </summary>
    public float SlowdownFactor;

    GenericUnit m_unit;
    Squad m_squad;
    bool m_isInitialized;
    Vector3 m_direction;
    Transform m_transformToRotate;
    float m_angleDestination;



    public SquadTruckDrift()
    {
    }

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(310, 90);
        }
    }

    protected override NodeState UpdateInternal()
    {
        if (!m_isInitialized)
        {
            Initialize();
        }
        // Expects index 0 to be a Transform and index 1 to be a boxed float sign.
        List<object> inObject = BehaviorTree.CurrentTree.GetOutObject(Guid);
        Vector3 forwardVector = m_unit.GameObject.transform.forward;

        var rightTransform = inObject[0] as Transform;
        float orientation = (float)inObject[1];
        // With orientation 1, the target lies 3 units ahead of the reference and 2 units to its
        // left; with −1, it lies 2 units to its right.
        m_unit.TargetPoint = rightTransform.position + rightTransform.forward * 3f - 2 * orientation * rightTransform.right;


        Vector3 dest = m_unit.TargetPoint;
        m_unit.SetDestination(ref dest);
        // The signed angle from the unit's forward to the squad-to-destination vector, taken about
        // world up, drives the turn below.
        m_direction = m_unit.Destination - m_squad.CenterOfMass;
        m_angleDestination = GenericTool.AngleSigned(m_direction, forwardVector, Vector3.up);

        // Example: TurnSpeed 0.1 at deltaTime 0.02 gives 0.02 × π × 57.3 × 0.1 ≈ 0.36 degrees this
        // frame.
        float frameTurnSpeed = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg * TurnSpeed;
        // Overrides the navigation destination with a point 10 units along the current heading, so
        // the truck moves straight while this node rotates it.
        dest = m_squad.CenterOfMass + forwardVector * 10f;
        m_unit.Destination = dest;
        if (SlowdownFactor > 0f)
        {
            m_unit.Speed -= SlowdownFactor;
            // Clamped so repeated slowdown never gives a negative speed.
            m_unit.Speed = Mathf.Max(m_unit.Speed, 0f);
        }
        else
        {
            m_unit.Speed = MoveSpeed;
        }

        // A negative MoveSpeed flips the probe to point behind the truck.
        if (ThrowRay(m_squad.CenterOfMass, forwardVector *Mathf.Sign(MoveSpeed)))
        {
            // Blocked: the truck is halted and both roll events are stopped.
            m_unit.Speed = 0;
            StopEvent roulisLeft = new StopEvent("VanRoulisLeft", m_unit.AnimationRootName);
            roulisLeft.Update();
            StopEvent roulisRight = new StopEvent("VanRoulisRight", m_unit.AnimationRootName);
            roulisRight.Update();
            return NodeState.Success;
        }
    
        // Steps by the per-frame limit while the remaining angle is larger; otherwise it closes
        // the rest of the angle in one move.
        if (Mathf.Abs(m_angleDestination) > frameTurnSpeed)
        {
            float y = m_unit.GameObject.transform.localEulerAngles.y - Mathf.Sign(m_angleDestination) * frameTurnSpeed;
            m_unit.GameObject.transform.localEulerAngles = new Vector3(m_unit.GameObject.transform.localEulerAngles.x, y, m_unit.GameObject.transform.localEulerAngles.z);
        }
        else
        {
            float y = m_unit.GameObject.transform.localEulerAngles.y - m_angleDestination;
            m_unit.GameObject.transform.localEulerAngles = new Vector3(m_unit.GameObject.transform.localEulerAngles.x, y, m_unit.GameObject.transform.localEulerAngles.z);
        }
        if (TurnSpeed > 0f)
        {
            PlayTurnEvent(Mathf.Sign(m_angleDestination));
        }
        return NodeState.Success;
    }


    /// <summary>
    /// Casts 4.5 units against the "Not Walkable" layer only and draws the ray green in the Scene
    /// view for 10 seconds.
    /// </summary>
    bool ThrowRay(Vector3 position, Vector3 direction)
    {
        Vector3 directionVector3 = direction;
        directionVector3.Normalize();

        RaycastHit hit;
        float distance = 4.5f;
        Ray ray = new Ray(position, directionVector3);
        Debug.DrawRay(ray.origin, distance * ray.direction, Color.green, 10f);
        if (Physics.Raycast(ray, out hit, distance, 1 << LayerMask.NameToLayer("Not Walkable")))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Play Turn Event
    /// </summary>
    /// <param name="f">Float superieur à 0 -> roulisLeft, float < 0 -> roulisright</param>
    private void PlayTurnEvent(float f)
    {
        if (f > 0)
        {
            PlayEvent roulisLeft = new PlayEvent("VanRoulisLeft", m_unit.AnimationRootName);
            roulisLeft.Update();
        }
        else
        {
            PlayEvent roulisRight = new PlayEvent("VanRoulisRight", m_unit.AnimationRootName);
            roulisRight.Update();
        }
    }

    /// <summary>
    /// Caches the owning squad and its first unit; both casts assume the owner is a Squad whose
    /// first unit is a GenericUnit.
    /// </summary>
    void Initialize()
    {
        m_squad = BehaviorNode.CurrentOwner as Squad;
        m_unit = m_squad.FirstUnit as GenericUnit;
        if (SoldiersManager.Instance.GetSquad(0) != null && SoldiersManager.Instance.GetSquad(0).FirstUnit != null)
        {
            m_direction = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position - m_squad.CenterOfMass;
        }
        m_isInitialized = true;
        Squad squad = BehaviorNode.CurrentOwner as Squad;
    }

    /// <summary>
    /// Clearing the flag makes the next update fetch the owner and unit again.
    /// </summary>
    public override void Reset()
    {
        m_isInitialized = false;
    }

    protected override BehaviorNode CopyInternal()
    {
        SquadTruckDrift action = new SquadTruckDrift();
        action.MoveSpeed = MoveSpeed;
        action.TurnSpeed = TurnSpeed;
        action.SlowdownFactor = SlowdownFactor;

        return action;
    }
}
