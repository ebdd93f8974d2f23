/*
 * Makes the owning squad move in its last formation toward the first unit's TargetPoint while
 * turning that truck toward its destination. Each update sets the speed and requests the move. It
 * stops the roll events and plays the pitch event, then turns the truck by at most one step. The
 * node returns Fail while the path is blocked or the truck is still turning, and Success on the
 * update that lines it up. The squad and unit are cached on the first update and fetched again
 * after Reset.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

[Serializable]
[CategorizeClass( "Micro/SquadAction")]
public class SquadTruckFollowRotate : BehaviorNode
{
    public float TurnLimitSpeed = 0.1f;
    public float MoveSpeed = 10f;

    public bool IsBlockingAction;

    GenericUnit m_unit;
    Squad m_squad;
    bool m_isInitialized;
    Vector3 m_direction;

    Transform m_transformToRotate;
    float m_angleDestination;

    public SquadTruckFollowRotate()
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
        m_unit.Speed = MoveSpeed;

        Vector3 forwardVector = m_unit.GameObject.transform.forward;

        Vector3 dest = m_unit.TargetPoint;
        SoldiersManager.Instance.MoveSquadLastFormation(m_squad,dest);

        m_direction = m_unit.Destination - m_squad.CenterOfMass;
        m_angleDestination = GenericTool.AngleSigned(m_direction, forwardVector, Vector3.up);

        // Degrees per update: deltaTime × π × Rad2Deg × TurnLimitSpeed, which is 0.36 for 0.1 at
        // deltaTime 0.02.
        float frameTurnSpeed = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg * TurnLimitSpeed;

        // Probes 5 units toward the destination rather than along the heading, and fails on any
        // hit in the "Not Walkable" layer.
        if (ThrowRay(m_squad.CenterOfMass, m_direction ))
	    {
           return NodeState.Fail;
	    }
        PlayEvents();
        // Turns by the per-frame limit and fails until the remaining angle fits in one step. Then
        // it snaps the last part and succeeds.
        if (Mathf.Abs(m_angleDestination) > frameTurnSpeed)
        {
            float y = m_unit.GameObject.transform.localEulerAngles.y - Mathf.Sign(m_angleDestination) * frameTurnSpeed;
            m_unit.GameObject.transform.localEulerAngles = new Vector3(m_unit.GameObject.transform.localEulerAngles.x, y, m_unit.GameObject.transform.localEulerAngles.z);
            return NodeState.Fail;
        }
        else
        {
            float y = m_unit.GameObject.transform.localEulerAngles.y - m_angleDestination;
            m_unit.GameObject.transform.localEulerAngles = new Vector3(m_unit.GameObject.transform.localEulerAngles.x, y, m_unit.GameObject.transform.localEulerAngles.z);
            return NodeState.Success;
        }
    }

    /// <summary>
    /// Runs on every non-blocked update, so the pitch event is played again each frame while the
    /// node runs.
    /// </summary>
    void PlayEvents()
    {
        StopEvent roulisLeft = new StopEvent("VanRoulisLeft", m_unit.AnimationRootName);
        roulisLeft.Update();
        StopEvent roulisRight = new StopEvent("VanRoulisRight", m_unit.AnimationRootName);
        roulisRight.Update();
        PlayEvent tangage = new PlayEvent("VanTangage", m_unit.AnimationRootName);
        tangage.Update();
    }
    bool ThrowRay(Vector3 position, Vector3 direction)
    {
        Vector3 directionVector3 = direction;
        directionVector3.Normalize();

        RaycastHit hit;
        Ray ray = new Ray(position, directionVector3);
        float distance = 5f;
        if (Physics.Raycast(ray, out hit, distance, 1 << LayerMask.NameToLayer("Not Walkable")))
        {
            Debug.Log("BING follow");
            return true;
		}
		
        return false;
    }

    /// <summary>
    /// Maps the direction to the wanted destination onto 0..360 degrees. For example, +X gives
    /// atan2 0 and a result of 180. +Z gives 90, and −Z gives (180 + 90) % 360 = 270.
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

    /// <summary>
    /// Copies only the settings; the cached squad, unit and angles are rebuilt on the copy's first
    /// update.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var action = new SquadTruckFollowRotate
        {
            IsBlockingAction = this.IsBlockingAction
        };
        action.MoveSpeed = this.MoveSpeed;
        action.TurnLimitSpeed = this.TurnLimitSpeed;
        return action;
    }
}
