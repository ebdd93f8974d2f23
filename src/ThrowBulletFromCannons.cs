/*
 * For TotalShootingTime seconds, fires a volley every ShootingDelay seconds from the owner's first
 * unit, one ThrowBullet per entry of the unit's RepetitiveIndexes, each optionally paired with a
 * PlayEvent on the same reference. Timing uses its own delta from Time.time; the node succeeds
 * once the total is exceeded and clears its run timer for the next run.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class ThrowBulletFromCannons : BehaviorNode
{
    public int CannonCount;
    public float TotalShootingTime = 3; // Durée totale de l'anim
    public float ShootingDelay;
    public float BulletSpeedMin = 50;
    public int Damage = 5;
    public float DamageRadius = 2;
    public string EventName;
    public string CutRef;
    public float Distance;

    private float m_timer;
    private GenericUnit m_unit;
    private bool m_initialized;
    private float m_lastTime;
    private float m_currentPercent;
    private float m_shootingTimer;
    private float m_changingCannonTimer;
    private int m_moduloResult;

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(410, 195);
        }
    }

    public override Color Color
    {
        get
        {
            return Color.Lerp(Color.white, Color.red, 0.25f);
        }
    }

    private void Initialise()
    {
        m_initialized = true;
        m_unit = (BehaviorNode.CurrentOwner as Squad).FirstUnit as GenericUnit;
    }

    protected override NodeState UpdateInternal()
    {
        if (!m_initialized)
        {
            Initialise();
        }

        float elapsedTime = Time.time - m_lastTime;

        // m_lastTime starts at 0 and is not cleared by Reset, so the first update or one after a
        // pause would see a huge delta; any gap over 1 s counts as 0.001 s instead.
        if (elapsedTime > 1)
        {
            elapsedTime = 0.001f;
        }

        m_lastTime = Time.time;

        m_timer += elapsedTime;

        UpdateShoot(elapsedTime);

        // The check runs after the shot update, so a volley due on the last update still fires
        // before the node succeeds.
        if (m_timer > TotalShootingTime)
        {
            m_timer = 0;
            return NodeState.Success;
        }

        return NodeState.Running;
    }

    private void UpdateShoot(float delta)
    {
        m_shootingTimer += delta;

        // With ShootingDelay 0, every update where time advanced fires a volley; the shooting
        // timer is not touched by Reset, so its progress carries into the next run.
        if (m_shootingTimer > ShootingDelay)
        {
            AudioController.Play("Fight_Veh_Rototank_Shoot_Rnd");

            for (int i = 0; i < m_unit.RepetitiveIndexes.Count; i++)
            {
                string index = m_unit.RepetitiveIndexes[i];
                // Zero offset and zero extra direction, so each shot aims straight out from the
                // unit through its reference point CutRef plus index.
                ThrowBullet throwBullet = new ThrowBullet(BulletSpeedMin,
                                                          Damage,
                                                          DamageRadius,
                                                          Distance,
                                                          Vector3.zero,
                                                          CutRef + index,
                                                          Vector3.zero,
                                                          false);

                throwBullet.Update();
                throwBullet = null;

                if (!string.IsNullOrEmpty(EventName))
                {
                    PlayEvent playEvent = new PlayEvent(EventName, CutRef + index);
                    playEvent.Update();
                    playEvent = null;
                }
            }

            // The path check runs once per volley from the unit's position, after all of that
            // volley's shots are added.
            ClassicGameplay.Instance.StartCoroutine(ShootManager.Instance.CheckExplosiveShootPath(m_unit.Position));

            m_shootingTimer = 0;
        }
    }

    public override void Reset()
    {
        m_initialized = false;
        m_timer = 0;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new ThrowBulletFromCannons()
        {
            CannonCount = CannonCount,
            ShootingDelay = ShootingDelay,
            TotalShootingTime = TotalShootingTime,
            EventName = EventName,
            CutRef = CutRef,
            BulletSpeedMin = BulletSpeedMin,
            Damage = Damage,
            DamageRadius = DamageRadius,
            Distance = Distance
        };
    }
}
