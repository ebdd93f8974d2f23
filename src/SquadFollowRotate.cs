/*
 * Turns the owner squad's container about the vertical axis until its forward matches the
 * direction, captured on the first update, from the squad's centre to the first unit of squad 0.
 * Each update turns by at most deltaTime times 180 degrees; when the remaining angle fits in one
 * step it snaps and succeeds. Later movement of either squad does not change the captured
 * direction until Reset.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadFollowRotate : BehaviorNode
{
    /// <summary>
    /// When false the node succeeds after one step even if the turn is unfinished; when true it
    /// stays Running until aligned.
    /// </summary>
    public bool IsBlockingAction;

    private bool m_isInitialized;
    private Vector3 m_direction;

    protected override NodeState UpdateInternal()
    {
        Squad squad = BehaviorNode.CurrentOwner as Squad;

        if (!m_isInitialized)
        {
            // Taken once; Reset clears the flag, so the next run captures the direction again and
            // again disables the units' own position update.
            m_direction = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position - squad.CenterOfMass;
            m_isInitialized = true;

            //il faut le set dans l'init et pas l'update (update + rapide mais updateSquadPosition plus souvent false qu true)
            foreach (Unit unit in squad.Units)
            {
                unit.ChangeUnitMonoBehaviorUpdatePosition(false);
            }
        }

        // calcul du foward
        Vector3 dir = squad.SquadContainer.transform.forward;

        // Signed angle from the wanted direction to the current forward; subtracting it from the
        // yaw cancels the difference, so its sign picks the turn side.
        float angle = GenericTool.AngleSigned(m_direction, dir, Vector3.up);

        //60 fps -> 1sec
        //180deg/s -> 180deg/60frame / 1 s = 3deg/frame
        //de 0 a 45 deg -> 3 deg/frame (15 frame)

        float angleFrame = Time.deltaTime * Mathf.PI * Mathf.Rad2Deg;

        if (Math.Abs(angle) > angleFrame)
        {
            float wantedAngle = squad.SquadContainer.transform.localEulerAngles.y - (Mathf.Sign(angle) * angleFrame);
            squad.SquadContainer.transform.localEulerAngles = new Vector3(squad.SquadContainer.transform.localEulerAngles.x,
                                                                          wantedAngle,
                                                                          squad.SquadContainer.transform.localEulerAngles.z);
        }
        else
        {
            // Last step: applies the full remaining angle and succeeds regardless of
            // IsBlockingAction.
            float wantedAngle = squad.SquadContainer.transform.localEulerAngles.y - angle;
            squad.SquadContainer.transform.localEulerAngles = new Vector3(squad.SquadContainer.transform.localEulerAngles.x,
                                                                          wantedAngle,
                                                                          squad.SquadContainer.transform.localEulerAngles.z);
            return NodeState.Success;
        }

        if (!IsBlockingAction)
        {
            return NodeState.Success;
        }

        return NodeState.Running;
    }

    /// <summary>
    /// Yaw in degrees of the vector from the squad centre to squad 0's first unit, measured as
    /// atan2(-z, x).
    /// </summary>
    private float CalculateAngle(Squad squad)
    {
        //Init pour utilisé le 1er soldat vivant
        Unit targetUnit = SoldiersManager.Instance.GetSquad(0).FirstUnit;

        Vector3 targetPosition = targetUnit.Position;

        Vector3 dir = targetPosition - squad.CenterOfMass;

        return Mathf.Atan2(-dir.z, dir.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Logs both angles, shifts the container yaw by 360 in one direction or the other, and reports
    /// whether the result is within 5 degrees of angle.
    /// </summary>
    private bool SquadFinishRotate(Squad squad, float angle)
    {
        Logger.LogError("Angle " + squad.SquadContainer.transform.eulerAngles.y + " destination " + angle, LogLevel.Error, "NONE");
        float actualSquadAngle = squad.SquadContainer.transform.eulerAngles.y;

        if (actualSquadAngle > 180)
        {
            actualSquadAngle -= 360;
        }
        else if (actualSquadAngle < 180)
        {
            actualSquadAngle += 360;
        }
        return Mathf.Abs(actualSquadAngle - angle) < 5;
    }

    public override void Reset()
    {
        m_isInitialized = false;
    }

    protected override BehaviorNode CopyInternal()
    {
        SquadFollowRotate squadFollowRotate = new SquadFollowRotate
        {
            IsBlockingAction = IsBlockingAction
        };

        return squadFollowRotate;
    }
}
