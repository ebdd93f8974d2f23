/*
 * Applies a direct hit to a target unit and splashes the rest of its squad. DoDamage hits Target
 * with Damage and pushes it along the flattened direction from the start position to the sprite.
 * Squad mates within PushAroundDistance then take AreaDamage, and those lying ahead of the shot
 * are pushed outward from the target. Leaders are also captured and pushed at a tenth of the
 * force. When an emitter item index is set, normal loss bookkeeping is suppressed during the hit
 * and each team 0 unit killed is reported as an item loss.
 */
using UnityEngine;

class Shoot
{
    public Vector3 Velocity;
    public Sprite Sprite;
    public float LifeTime;
    public int AreaDamage;

    public Unit Target;

    protected Vector3 m_startPosition;

    public int Damage = 1;
    public int EmitterItemIndex = -1;

    public Shoot(Vector3 position)
    {
        m_startPosition = position;
    }

    public void DoDamage()
    {
        if (Target == null)
        {
            return;
        }

        // Capture comes before the dead check, so a leader that is already dead still has its
        // capture timer set.
        if (Target.IsLeader)
        {
            CaptureLeader();
        }

        if (Target.IsDead)
        {
            return;
        }

        // Invincibility shields only team 0 units whose squad has consumed a power-up.
        if (Target.Squad.PowerUpConsumed)
        {
            if(PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility &&
                Target.Team == 0)
            {
                return;
            }
        }

        // Takes Sprite.offset as the shot's current position; the direction is flattened to the
        // ground plane before it is normalized.
        Vector3 directionProjectile = Sprite.offset - m_startPosition;

        directionProjectile.y = 0;
        directionProjectile.Normalize();

        if (EmitterItemIndex != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = true;        
        }

        ApplyDamage(directionProjectile);
        ApplyDamageArea(directionProjectile);

        if (EmitterItemIndex != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = false;            
        }
    }

    void ApplyDamage(Vector3 directionProjectile)
    {
        // Remembering whether the unit was alive means only the hit that takes it to zero counts
        // as a kill, not later hits on an already dead unit.
        bool isHitLifeNotZeroAlreay = Target.Life > 0;
        Target.Hit(Damage);

        if (isHitLifeNotZeroAlreay && EmitterItemIndex != -1)
        {
            if (Target.Team == 0)
            {
                if(Target.Life <= 0)
                {
                    GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, EmitterItemIndex);
                }
            }
        }

        // push soldier to the side      
        Vector3 position = Target.Position;

        // An unfinished push keeps its original InitialPosition, so repeated hits restart from the
        // same point instead of stacking offsets.
        if (Target.PushForce != null)
        {
            position = Target.PushForce.InitialPosition;
        }

        Target.PushForce = new PushUnit();
        float pushForce = Target.TeamInformation.PushBaseForce;

        if (Target.IsLeader)
        {
            pushForce /= 10;
        }

        Target.PushForce.InitialPosition = position;
        Target.PushForce.Direction = directionProjectile * pushForce;
        Target.PushForce.Timer = Target.TeamInformation.PushDuration;

        Target.PushForce.SuperiorHit = true;
    }

    void ApplyDamageArea(Vector3 directionProjectile)
    {
        Squad targetSquad = Target.Squad;

        if (targetSquad == null)
        {
            return;
        }

        // for each soldier aroud target, add push effect
        foreach (Unit unit in targetSquad.Units)
        {
            if (unit == Target)
            {
                continue;
            }

            // vector between target and unit that we dont calculate and we push
            Vector3 vectBetween = (unit.Position - Target.Position);
            vectBetween.y = 0;

            // step 1: check if not out of range
            float aroundDistance = Target.TeamInformation.PushAroundDistance;
            if (vectBetween.sqrMagnitude < aroundDistance * aroundDistance)
            {
                float distanceBetween = vectBetween.magnitude;
                vectBetween.Normalize();
                bool isHitLifeNotZeroAlreay = unit.Life > 0;
                unit.Hit(AreaDamage);
                
                if (isHitLifeNotZeroAlreay && EmitterItemIndex != -1)
                {
                    if(unit.Team == 0)
                    {
                        if (unit.Life <= 0)
                        {
                            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, EmitterItemIndex);
                        }
                    }
                }
                // Both vectors are unit length, so a dot above 0.5 means within 60 degrees of the
                // shot's direction; units behind or beside the target take damage but are not
                // pushed.
                if (Vector3.Dot(vectBetween, directionProjectile) > 0.5f)
                {
                    Vector3 toapply = unit.Position;
                    if (unit.PushForce != null)
                    {
                        toapply = unit.PushForce.InitialPosition;
                    }
                    // step 3 : calculate force appling to unit, to do a sphere animttion (the surface of it go to the center)
                    float forceToApply = Mathf.Lerp(0.0f, Target.TeamInformation.PushBaseForce, distanceBetween / aroundDistance);

                    // The force falls linearly with distance as base × (1 − d / range): with base
                    // 10, range 4 and d 1 it is 7.5, and near the edge it approaches 0.
                    forceToApply = Target.TeamInformation.PushBaseForce - forceToApply;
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
                            Timer = Target.TeamInformation.PushDuration,
                            InitialPosition = toapply
                        };
                }
            }
        }
    }

    void CaptureLeader()
    {
        Target.PrisonnerTimer = 1;
        if (Target.Prisonner != null)
        {
            Target.Prisonner.GetComponent<PrisonnerSoldier>().ResetTimer();
        }
    }
}
