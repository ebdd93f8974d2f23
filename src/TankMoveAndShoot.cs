/*
 * Drives the owner's first unit, a GenericUnit, toward its target squad and past it while
 * periodically firing from several cannons. The first update only runs Initialise, which fixes the
 * destination and move order, registers the looping sounds and starts the run sound. Later updates
 * measure their own delta from Time.time, then UpdateShoot fires volleys and UpdateMove ramps the
 * unit's speed; the node succeeds, stopping both sounds, once the squad's CurrentlyMoving is zero.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class TankMoveAndShoot : BehaviorNode
{
    public float DistanceContinueMove;
    public float Speed;
    public float TimeAccelerating;
    public float TimeDecelerating;
    public int CannonCount;
    public float Delay;
    public string EventName;
    public string CutRef;
    public float BulletSpeedMin = 50;
    public int Damage = 5;
    public float DamageRadius = 2;
    public float Distance;
    public Vector3 Offset;

    private Squad m_squad;
    private GenericUnit m_unit;
    private float m_shootingTimer;
    private float m_timer;
    private float m_speed;
    private float m_deceleratingTime;
    private bool m_soundLoopLaunched;
    private bool m_isInitialized;
    private Vector3 m_destination;
    private float m_lastTime;

    private string m_moveSoundName;

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(310, 280);
        }
    }

    public override Color Color
    {
        get
        {
            return Color.Lerp(Color.black, Color.red, 0.5f);
        }
    }

    protected override NodeState UpdateInternal()
    {
        if (!m_isInitialized)
        {
            Initialise();

            // Both loop names are added only when absent, so rerunning the node does not register
            // duplicates.
            if (!m_unit.LoopingSounds.Contains("Fight_Veh_Rototank_RotoShoot_Lp"))
                m_unit.LoopingSounds.Add("Fight_Veh_Rototank_RotoShoot_Lp");

            if (!m_unit.LoopingSounds.Contains(m_moveSoundName))
                m_unit.LoopingSounds.Add(m_moveSoundName);

            AudioController.Play("Fol_Veh_Rototank0" + m_unit.Level + "_Run_Lp");

            return NodeState.Running;
        }

        float currentTime = Time.time;
        // m_lastTime is set by Initialise, so the first delta counts from the move order.
        float deltaTime = currentTime - m_lastTime;
        m_lastTime = currentTime;

        UpdateShoot(deltaTime);

        return UpdateMove(deltaTime);
    }

    private void UpdateShoot(float delta)
    {
        m_shootingTimer += delta;

        if (m_shootingTimer > Delay)
        {
            if (!m_soundLoopLaunched)
            {
                m_soundLoopLaunched = true;
                AudioController.Play("Fight_Veh_Rototank_RotoShoot_Lp");
            }

            // Cannons are numbered from 1 with a two-digit suffix, e.g. CutRef Gun gives Gun01 to
            // Gun09, then Gun10 and up.
            for (int i = 1; i < CannonCount + 1; i++)
            {
                string refName = CutRef + ((i < 10) ? "0" : string.Empty) + i;
                // The bullet node is built and run directly, outside the tree; it reads the same
                // BehaviorNode.CurrentOwner as this node, so shots leave from this tank's
                // reference positions.
                ThrowBullet throwBullet = new ThrowBullet(BulletSpeedMin,
                                                          Damage,
                                                          DamageRadius,
                                                          Distance,
                                                          Offset,
                                                          refName,
                                                          m_unit.Direction.normalized,
                                                          false);
                throwBullet.Update();
            }

            ClassicGameplay.Instance.StartCoroutine(ShootManager.Instance.CheckExplosiveShootPath(m_unit.Position));

            // Reset to zero rather than reduced by Delay, so time past the threshold is dropped
            // and the next volley waits a full Delay.
            m_shootingTimer = 0;
        }
    }

    private NodeState UpdateMove(float delta)
    {
        m_timer += delta;

        // Acceleration takes priority: before TimeAccelerating the speed rises linearly from 0 to
        // Speed even if the deceleration time has passed.
        if (m_timer < TimeAccelerating)
        {
            m_speed = Mathf.Lerp(0, Speed, m_timer / TimeAccelerating);
        }
        else if (m_timer > m_deceleratingTime)
        {
            // Eases down to 80% of Speed; e.g. deceleration starting at 3 s with TimeDecelerating
            // 1 gives 0.9 Speed at 3.5 s, and Lerp holds 0.8 Speed after 4 s.
            m_speed = Mathf.Lerp(Speed, Speed * .8f, (m_timer - m_deceleratingTime) / TimeDecelerating);
        }
        else
        {
            m_speed = Speed;
        }

        m_unit.Speed = m_speed;

        if (m_squad.CurrentlyMoving == 0)
        {
            AudioController.Stop("Fight_Veh_Rototank_RotoShoot_Lp");
            AudioController.Stop("Fol_Veh_Rototank0" + m_unit.Level + "_Run_Lp");

            return NodeState.Success;
        }

        return NodeState.Running;
    }

    private void Initialise()
    {
        m_squad = BehaviorNode.CurrentOwner as Squad;
        m_unit = m_squad.FirstUnit as GenericUnit;

        m_moveSoundName = "Fol_Veh_Rototank0" + m_unit.Level + "_Run_Lp";

        m_destination = m_squad.TargetSquad.FirstUnit.Position;

        Vector3 direction = m_destination - m_unit.Position;

        // Time to cover the straight distance at full Speed minus the deceleration span, e.g. 40
        // units at Speed 10 with TimeDecelerating 1 starts slowing at 3 s.
        m_deceleratingTime = direction.magnitude / Speed - TimeDecelerating;

        m_destination += direction.normalized * DistanceContinueMove;

        float distanceToCamera = (m_destination - m_unit.Position).magnitude;

        Ray rayToDestination = new Ray(m_unit.Position, direction);

        // Sweeps a 0.2-radius sphere over the unextended distance against the Camera layer to find
        // camera bounds in the way.
        RaycastHit[] potentialHits = Physics.SphereCastAll(rayToDestination, 0.2f, direction.magnitude, 1 << LayerMask.NameToLayer("Camera"));

        if (potentialHits.Length > 0)
        {
            RaycastHit cameraCollision = UI.GetClosestHit(potentialHits);
            CameraCollider cameraCollider = cameraCollision.transform.GetComponent<CameraCollider>();
            // Only a collider whose NormalDirection faces the same way as the hit normal limits
            // the move.
            if (cameraCollider != null && Vector3.Dot(cameraCollider.NormalDirection, cameraCollision.normal) > 0)
            {
                Vector3 hitPoint = cameraCollision.point;
                //distance from unit to the camera before moving
                float maxDistance = (hitPoint - m_unit.Position).magnitude;
                //add distance from camera to spawn
                maxDistance += Camera.main.orthographicSize * 1.2f;

                // Clamps the extended destination to the camera hit plus 1.2 orthographic sizes,
                // e.g. a hit at 30 with size 10 caps the move at 42 units along the direction.
                if (distanceToCamera > maxDistance)
                {
                    m_destination = m_unit.Position + (direction.normalized * maxDistance);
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
        m_isInitialized = false;
        m_soundLoopLaunched = false;
        m_timer = 0;
    }

    protected override BehaviorNode CopyInternal()
    {
        TankMoveAndShoot tankMove = new TankMoveAndShoot
        {
            DistanceContinueMove = DistanceContinueMove,
            Speed = Speed,
            TimeAccelerating = TimeAccelerating,
            TimeDecelerating = TimeDecelerating,
            CannonCount = CannonCount,
            Delay = Delay,
            EventName = EventName,
            CutRef = CutRef,
            BulletSpeedMin = BulletSpeedMin,
            Damage = Damage,
            DamageRadius = DamageRadius,
            Distance = Distance,
            Offset = Offset,
        };

        return tankMove;
    }
}
