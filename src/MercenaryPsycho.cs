/*
 * Extends Mercenary with two spawned objects, a shield and a head. On each update the shield is
 * switched on while the base update reports no movement, and the head walks or idles to match. On
 * each turn the head's eyes copy the body's direction. Both objects survive revivals and are
 * removed only on the final death.
 */
using UnityEngine;

/// <summary>
/// The anti-canon mercenary: while it stands still its shield is up, and the canon shells that come within the shield's
/// reach burst on it (CanonBullet). Its head shows where it looks.
/// </summary>
public class MercenaryPsycho : Mercenary
{
    public MercenaryPsychoInfos Infos;
    public PsychoShield Shield;
    public PsychoHead Head;

    public override int GetInitialLife()
    {
        // Life comes from the psycho settings; Mercenary.Initialize then scales it by the HP
        // boost.
        return Infos.Life;
    }

    public override void Initialize()
    {
        base.Initialize();

        Shield = (Object.Instantiate(Resources.Load("Mercenaries/PsychoShield"), Position, Quaternion.identity) as GameObject).GetComponent<PsychoShield>();
        Shield.Owner = this;
        Head = (Object.Instantiate(Resources.Load("Mercenaries/PsychoHead"), Position, Quaternion.identity) as GameObject).GetComponent<PsychoHead>();
        Head.Owner = this;
        Head.Initialise();
    }

    public override bool UpdateInternal(bool stopMove)
    {
        // The base result is read as "moving": the shield goes on line only while it is false.
        bool moving = base.UpdateInternal(stopMove);
        if (!IsDead)
        {
            Shield.SetIsOnLine(!moving);
            if (moving)
                Head.Walk();
            else
                Head.Idle();
        }
        return moving;
    }

    public void PlayShield()
    {
        Shield.PlayAnimation("Bump");
    }

    protected override void LookAt(Vector3 direction, bool forceUpdate = false)
    {
        base.LookAt(direction, forceUpdate);

        TextureInfos infos = new TextureInfos();
        // SetDirection fills infos.Direction from the current facing, so the eyes use the same
        // direction entry and mirroring as the body.
        SetDirection(ref infos);
        bool mirror = IsMirror(ref infos);
        Head.ReplaceEyeTexture(s_textureDirections[infos.Direction], mirror);
    }

    protected override void InternalKill()
    {
        // This must be read before base.InternalKill, which spends a revive. With one revive left
        // it is false, the base lowers the count to 0 and schedules the revival, and shield and
        // head stay.
        bool diesForGood = !HasReviveCount;
        Shield.SetIsOnLine(false);
        base.InternalKill();
        if (diesForGood)
        {
            Shield.RemoveMe();
            Head.RemoveMe();
        }
    }
}
