/*
 * Drives the first truck of the owning squad along its heading while turning it toward its
 * TargetPoint. On each update it also publishes the truck's transform and a random side sign as
 * output objects. The update handles speed, the forward obstacle probe, the turn step and the
 * engine and roll sound events in that order, and every path returns Success. The squad and unit
 * are cached on the first update and fetched again after Reset.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

[Serializable]
[CategorizeClass( "Micro/SquadAction")]
public class SquadTruckManeuver : BehaviorNode
{
    public float TurnLimitSpeed = 0.1f;
    public float MoveSpeed = 10f;
    /// <summary>
    /// When positive, speed is reduced by this amount each update and clamped at 0, and the run
    /// event is skipped.
    /// </summary>
    public float SlowdownFactor ;

    public bool IsBlockingAction;

    GenericUnit m_unit;
    Squad m_squad;
    bool m_isInitialized;
    Vector3 m_direction;

    Transform m_transformToRotate;
    float m_angleDestination;

    public SquadTruckManeuver()
    {

    }

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(310, 120);
        }
    }

    protected override NodeState UpdateInternal()
    {
        if (!m_isInitialized)
        {
            Initialize();
        }

        Vector3 forwardVector = m_unit.GameObject.transform.forward;
        // Clears the outputs first so the list holds only this update's two entries.
        ClearOutObject();

        AddOutable(forwardVector);

        Vector3 dest = m_unit.TargetPoint;
        m_unit.SetDestination(ref dest);
        m_direction = m_unit.Destination - m_squad.CenterOfMass;
        m_angleDestination = GenericTool.AngleSigned(m_direction, forwardVector, Vector3.up);

        float frameTurnSpeed = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg * TurnLimitSpeed;
        // Replaces the navigation destination with a point 10 units straight ahead, so the node
        // controls the heading by rotating the transform.
        dest = m_squad.CenterOfMass + forwardVector * 10f;
        m_unit.Destination = dest;
        if (SlowdownFactor > 0f)
        {
            m_unit.Speed -= SlowdownFactor;
            m_unit.Speed = Mathf.Max(m_unit.Speed, 0f);
        }
        else
        {
            // The low-speed run event is played only when the truck is actually meant to move.
            if(MoveSpeed != 0)
            {
                PlayEvent vanRun = new PlayEvent("VanRunLow", m_unit.AnimationRootName);
                vanRun.Update();
            }
       
            m_unit.Speed = MoveSpeed;
        }

        // The probe follows the sign of MoveSpeed, so a reversing truck checks 4.5 units behind
        // it.
        if (ThrowRay(m_squad.CenterOfMass, forwardVector *Mathf.Sign(MoveSpeed)))
        {
            // Blocked: the truck halts and both roll events stop, yet the node still reports
            // Success.
            m_unit.Speed = 0;
            this.StopEvent();
            return NodeState.Success;
        }
        else
        {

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
            // A positive turn rate always plays one roll event; Mathf.Sign gives 1 for 0, so an
            // aligned truck gets the right-side event.
            if (TurnLimitSpeed > 0f)
            {
                PlayTurnEvent(Mathf.Sign(m_angleDestination));
            }
            // A stationary maneuver stops the roll events that were just started.
            if(MoveSpeed == 0)
            {
                this.StopEvent();
            }
            return NodeState.Success;
        }
    }


    /// <summary>
    /// Writes the layout that SquadTruckDrift reads: index 0 is the truck transform and index 1 is
    /// ±1. Random.value of 0.5 or more gives 1. The direction argument is not read.
    /// </summary>
    private void AddOutable(Vector3 currentDirection)
    {
        AddOutObject(m_unit.GameObject.transform);
        AddOutObject(Mathf.Sign(UnityEngine.Random.value - 0.5f));
    }

    private void StopEvent()
    {
        var eventStop = new StopEvent("VanRoulisLeft", m_unit.AnimationRootName);
        if ( eventStop != null)
        {
            eventStop.Update();
        }

        var eventStopR = new StopEvent("VanRoulisRight", m_unit.AnimationRootName);
        if ( eventStopR != null)
        {
            eventStopR.Update();
        }
    }
    /// <summary>
    /// Play Turn Event
    /// </summary>
    /// <param name="f">Float superieur à 0 -> roulisRight, float < 0 -> roulisLeft</param>
    private void PlayTurnEvent(float f)
    {
        PlayEvent roulisLeft = null;
        if(f <0)
        {
            roulisLeft = new PlayEvent("VanRoulisLeft", m_unit.AnimationRootName);
        }
        else
        {
            roulisLeft = new PlayEvent("VanRoulisRight", m_unit.AnimationRootName);
        }

        if (roulisLeft != null)
        {
            roulisLeft.Update();
        }

    }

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
    /// Converts the direction to the wanted destination into degrees on 0..360. For example, +X
    /// maps to 180 and +Z maps to 90.
    /// </summary>
    void ComputeAngle()
    {
        m_transformToRotate = m_unit.GameObject.transform;
        Vector3 vector = m_unit.WantedDestination - m_unit.Position;
        m_angleDestination = Mathf.Atan2(vector.z, vector.x);
        m_angleDestination *= Mathf.Rad2Deg;
        m_angleDestination = (180f - m_angleDestination) % 360f;
    }

    /// <summary>
    /// The owner cast assumes a Squad whose first unit is a GenericUnit.
    /// </summary>
    void Initialize()
    {
        m_squad = BehaviorNode.CurrentOwner as Squad;
        m_unit = m_squad.FirstUnit as GenericUnit;
        m_direction = m_unit.TargetPoint;
        m_isInitialized = true;
        Squad squad = BehaviorNode.CurrentOwner as Squad;
    }

    public override void Reset()
    {
        m_isInitialized = false;
    }

    protected override BehaviorNode CopyInternal()
    {
        var action = new SquadTruckManeuver
        {
            IsBlockingAction = this.IsBlockingAction
        };
        action.MoveSpeed = this.MoveSpeed;
        action.TurnLimitSpeed = this.TurnLimitSpeed;
        action.SlowdownFactor = this.SlowdownFactor;
        return action;
    }
}
