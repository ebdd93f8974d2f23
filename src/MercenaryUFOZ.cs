/*
 * On each update, once its cooldown has run out, looks for the closest enabled geyser within reach
 * and spawns an anti-geyser bullet aimed at it. The normal unit update runs afterwards, whether or
 * not a shot was fired.
 */
using UnityEngine;

/// <summary>
/// The anti-geyser mercenary: it throws a bullet at the closest working geyser in reach (BulletAntiGeyser), which stops it.
/// </summary>
public class MercenaryUFOZ : Mercenary
{
    public MercenaryUFOZInfos Infos;

    private float m_nextShootTime;

    public override int GetInitialLife()
    {
        return Infos.Life;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        if (!IsDead && Time.time >= m_nextShootTime)
        {
            GameObject geyser = FindGeyser();
            if (geyser != null)
            {
                // The cooldown starts only when a target is found, so with no geyser in reach the
                // search runs again on every frame.
                m_nextShootTime = Time.time + Infos.ShootDelay;
                GameObject bullet = Object.Instantiate(Resources.Load("Mercenaries/BulletAntiGeyser"), Position, Quaternion.identity) as GameObject;
                BulletAntiGeyser antiGeyser = bullet.GetComponent<BulletAntiGeyser>();
                antiGeyser.Owner = this;
                antiGeyser.TargetGeyser = geyser;
            }
        }

        return base.UpdateInternal(stopMove);
    }

    private GameObject FindGeyser()
    {
        GameObject closest = null;
        // Squared reach is compared with squared flat distance: GeyserRange 15 with a modifier of
        // 1 gives 225.
        float best = Infos.GeyserRange * Infos.RangeModifierSpecialWeapon;
        best *= best;
        foreach (ScriptBehavior script in Object.FindObjectsOfType<ScriptBehavior>())
        {
            // A geyser is any ScriptBehavior whose object name contains "Geyser"; disabled ones
            // are passed over.
            if (!script.enabled || !script.gameObject.name.Contains("Geyser"))
                continue;

            float distance = GenericTool.GetDistanceWithoutYSq(script.transform.position, Position);
            if (distance < best)
            {
                best = distance;
                closest = script.gameObject;
            }
        }
        return closest;
    }
}
