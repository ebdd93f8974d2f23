/*
 * A travelling explosive shot, advanced by calls to UpdateInternal that use frame time. Each call
 * moves the sprite by Velocity and tracks the shot's own displacement. The shot shrinks during its
 * last DisparitionDuration seconds, and the call returns false once its life runs out or it
 * strikes the first unit within the damage radius. CheckPathLifeTime can shorten the remaining
 * life so the shot ends before a Not Walkable obstacle. Damage, push and leader capture follow the
 * same rules as in Shoot, but the direction comes from Velocity and the struck unit is passed in.
 */
using UnityEngine;

class ShootExplosive
{
    public Vector3 Velocity;
    public Vector3 Destination;
    public float Distance;
    public float Speed;
    public Sprite Sprite;
    public float LifeTime;
    public int AreaDamage;

    private Vector3 m_startPosition;
    /// <summary>
    /// Stored squared so hit tests compare against squared horizontal distances without a square
    /// root.
    /// </summary>
    private float m_damageRadiusSqr;
    /// <summary>
    /// Remaining life in seconds, while LifeTime keeps the full span that CheckPathLifeTime
    /// subtracts from.
    /// </summary>
    private float m_lifeTime;

    public int Damage = 1;
    public int EmitterItemIndex = -1;

    public bool Disappear = true;
    public float DisparitionDuration = 0.25f;

    /// <summary>
    /// Displacement accumulated from Velocity; the hit test uses the start position plus this
    /// value, not the sprite position.
    /// </summary>
    private Vector3 m_deplacement = Vector3.zero;

    public ShootExplosive(Vector3 position, float damageRadius, float lifeTime)
    {
        m_startPosition = position;
        m_damageRadiusSqr = damageRadius * damageRadius;
        LifeTime = lifeTime;
        m_lifeTime = lifeTime;
    }

    public bool UpdateInternal()
    {
        m_deplacement += Velocity * Time.deltaTime;
        Sprite.SetPosition(Velocity * Time.deltaTime + Sprite.offset);
        m_lifeTime -= Time.deltaTime;

        if (m_lifeTime < DisparitionDuration && Disappear)
        {
            // Shrinks linearly to zero: with DisparitionDuration 0.25 and 0.125 s left, the size
            // is 0.5.
            Sprite.SetSizeXY(m_lifeTime / DisparitionDuration, m_lifeTime / DisparitionDuration);
        }

        if (m_lifeTime < 0.0f)
        {
            // Returns false to mark the shot finished, either because it expired here or after a
            // hit below.
            return false;
        }
        
        // Hits count only while more than half the fade time is left; with 0.25, the last 0.125 s
        // cannot damage anything.
        if (m_lifeTime > DisparitionDuration / 2.0f)
        {
            foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
            {
                foreach (Unit unit in squad.Units)
                {
                    // Measures horizontal distance only, so height differences between the shot
                    // and a unit are ignored.
                    if (GenericTool.GetDistanceWithoutYSq(unit.Position, m_startPosition + m_deplacement) < m_damageRadiusSqr)
                    {
                        DoDamage(unit);
                        // Returning on the first hit means a shot strikes at most one unit
                        // directly, with the splash handled by DoDamage.
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public void CheckPathLifeTime(Vector3 origin)
    {
        Vector3 direction = Destination - m_startPosition;

        Ray ray = new Ray(origin, direction);
        Debug.DrawRay(ray.origin, direction, Color.green, 3);

        RaycastHit hitInfo;
        // Casts from origin in the start-to-destination direction, limited to that vector's length
        // and to the Not Walkable layer.
        if (Physics.Raycast(ray, out hitInfo, direction.magnitude, 1 << LayerMask.NameToLayer("Not Walkable")))
        {
            float distanceToHit = (hitInfo.point - m_startPosition).magnitude;
            // Stops one unit short of the hit point: with LifeTime 2, Speed 10 and a hit 6 away,
            // durationToHit is 0.5, and a still-full life drops by 1.5 to 0.5.
            float durationToHit = (distanceToHit - 1) / Speed;
            m_lifeTime -= LifeTime - durationToHit;

            Debug.DrawRay(hitInfo.point, Vector3.up, Color.red, 3);
        }
    }

    public void DoDamage(Unit target)
    {
        if (target == null)
        {
            return;
        }

        if (target.IsLeader)
        {
            CaptureLeader(target);
        }

        if (target.IsDead)
        {
            return;
        }

        if (target.Squad.PowerUpConsumed)
        {
            if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility &&
                target.Team == 0)
            {
                return;
            }
        }

        // Uses the velocity's own direction, vertical part included, for the pushes.
        Vector3 directionProjectile = Velocity.normalized;

        if (EmitterItemIndex != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = true;      
        }

        ApplyDamage(target, directionProjectile);
        ApplyDamageArea(target, directionProjectile);

        if (EmitterItemIndex != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = false;        
        }
    }

    void ApplyDamage(Unit target, Vector3 directionProjectile)
    {
        // Only the hit that takes a living unit to zero life is reported as an item loss.
        bool isHitLifeNotZeroAlreay = target.Life > 0;
        target.Hit(Damage);

        if (isHitLifeNotZeroAlreay && EmitterItemIndex != -1)
        {
            if (target.Team == 0)
            {
                if(target.Life <= 0)
                {
                    GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, EmitterItemIndex);
                }
            }
        }

        // push soldier to the side      
        Vector3 position = target.Position;

        // An unfinished push keeps its first InitialPosition, so a second hit does not compound
        // the displacement.
        if (target.PushForce != null)
        {
            position = target.PushForce.InitialPosition;
        }

        target.PushForce = new PushUnit();
        float pushForce = target.TeamInformation.PushBaseForce;

        if (target.IsLeader)
        {
            pushForce /= 10;
        }

        target.PushForce.InitialPosition = position;
        target.PushForce.Direction = directionProjectile * pushForce;
        target.PushForce.Timer = target.TeamInformation.PushDuration;

        target.PushForce.SuperiorHit = true;
    }

    void ApplyDamageArea(Unit target, Vector3 directionProjectile)
    {
        Squad targetSquad = target.Squad;

        if (targetSquad == null)
        {
            return;
        }

        // for each soldier aroud target, add push effect
        foreach (Unit unit in targetSquad.Units)
        {
            if (unit == target)
            {
                continue;
            }

            // vector between target and unit that we dont calculate and we push
            Vector3 vectBetween = (unit.Position - target.Position);
            vectBetween.y = 0;

            // step 1: check if not out of range
            float aroundDistance = target.TeamInformation.PushAroundDistance;
            if (vectBetween.sqrMagnitude < aroundDistance * aroundDistance)
            {
                float distanceBetween = vectBetween.magnitude;
                vectBetween.Normalize();
                bool isHitLifeNotZeroAlreay = unit.Life > 0;
                unit.Hit(AreaDamage);

                if (isHitLifeNotZeroAlreay && EmitterItemIndex != -1)
                {
                    if (unit.Team == 0)
                    {
                        if (unit.Life <= 0)
                        {
                            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, EmitterItemIndex);
                        }
                    }
                }
                // A dot above 0.5 between unit vectors means within 60 degrees of the travel
                // direction; only those units are pushed.
                if (Vector3.Dot(vectBetween, directionProjectile) > 0.5f)
                {
                    Vector3 toapply = unit.Position;
                    if (unit.PushForce != null)
                    {
                        toapply = unit.PushForce.InitialPosition;
                    }
                    // step 3 : calculate force appling to unit, to do a sphere animttion (the surface of it go to the center)
                    float forceToApply = Mathf.Lerp(0.0f, target.TeamInformation.PushBaseForce, distanceBetween / aroundDistance);

                    // The force is base × (1 − d / range): with base 10 and range 4, a unit 2 away
                    // gets 5, and a leader at that spot gets 0.5.
                    forceToApply = target.TeamInformation.PushBaseForce - forceToApply;
                
                    if (unit.IsLeader)
                    {
                        forceToApply /= 10;
                    }

                    // reset norm of vector between becaues already in down position
                    vectBetween.y = 0;
                    vectBetween.Normalize();
                    unit.PushForce
                        = new PushUnit()
                        {
                            Direction = vectBetween * forceToApply,
                            Timer = target.TeamInformation.PushDuration,
                            InitialPosition = toapply
                        };
                }
            }
        }
    }

    void CaptureLeader(Unit target)
    {
        // Runs before the dead check in DoDamage, so a leader is marked captured even when it is
        // already dead.
        target.PrisonnerTimer = 1;
        if (target.Prisonner != null)
        {
            target.Prisonner.GetComponent<PrisonnerSoldier>().ResetTimer();
        }
    }
}
