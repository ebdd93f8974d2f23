/*
 * Drives a mercenary that behaves as a plain Mercenary until the current capture point is enabled.
 * It then walks to a fixed spot beside the point, grows to 1.5 times its size, locks in place and
 * fires 12-shot bursts at the closest enemy in range. UpdateInternal steers this on each frame:
 * DefendCircleStart sends the unit to the spot, DestinationReached marks arrival, and the
 * ShootAction coroutine fires each burst through ShootAt. m_action is shared between
 * UpdateInternal and that coroutine, and it keeps a new burst from starting until the coroutine
 * sets it back to None. The muzzle-flash sprite is made by CreateMuzzleFlash and removed after
 * each burst, while idle, on leaving the spot and on death.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MercenaryGatling : Mercenary
{
    /// <summary>
    /// Tuning values, of the same type MercenaryGatlingLite uses; RangeModifierSpecialWeapon also
    /// scales the team shoot range when searching for a target.
    /// </summary>
    public MercenaryGatlingLiteInfos Infos;

    /// <summary>
    /// Offset from the capture point to the parking spot; DefendCircleStart targets this sum and
    /// IsInPosition measures against it.
    /// </summary>
    private Vector3 m_offsetCircle = new Vector3(-1.01f, 0f, -1.36f); 

    /// <summary>
    /// Firing state shared by UpdateInternal and ShootAction; only None lets UpdateInternal pick a
    /// new target.
    /// </summary>
    private enum DefendingAction
    {
        None,
        PrepareShooting,
        Shooting,
        Waiting,
    }

    private DefendingAction m_action = DefendingAction.None;

    /// <summary>
    /// Set only in DestinationReached; while true the unit has CanMove false and is 1.5 times its
    /// base size.
    /// </summary>
    private bool m_isDefending = false;

    /// <summary>
    /// Idle seconds without a target; past 1.5 the unit turns to a random heading and this restarts
    /// at zero.
    /// </summary>
    private float m_timerChangeDirection = 0.0f;
    /// <summary>
    /// Point bound by DefendCircleStart, read every frame once settled, cleared when the unit
    /// leaves its spot.
    /// </summary>
    private CapturePoint m_currentCapturePoint;

    /// <summary>
    /// Flash sprite held in the shared SoldiersManager batch; every removal in this class also sets
    /// it back to null.
    /// </summary>
    private Sprite m_spriteMuzzle;
    private Vector3 m_muzzleDirection;

    /// <summary>
    /// Last destination ordered while settled, replayed when the unit leaves its spot.
    /// </summary>
    private Vector3 m_lastDestination;

    public override bool IgnoreCenterOfMass
    {
        // True as soon as the point is enabled, even while the unit is still walking to its spot.
        get { return this.IsDefending(); }
    }
    public override int GetInitialLife()
    {
        return this.Infos.Life;
    }

    /// <summary>
    /// While the point is enabled the base targeting is skipped; UpdateInternal picks targets
    /// itself with FindClosestUnit.
    /// </summary>
    public override void FindTarget(List<Squad> squadsInRange)
    {
        if (this.IsDefending())
        {
            //nothing for this mercenary;
        }
        else
        {
            base.FindTarget(squadsInRange);
        }
    }

    /// <summary>
    /// Same gate for the regular attack, so while the point is enabled damage comes only from
    /// ShootAt.
    /// </summary>
    public override void Shoot()
    {
        if (this.IsDefending())
        {
            //nothing for this mercenary;
        }
        else
        {
            base.Shoot();
        }
    }

    public override void ReviveCallBack()
    {
        // Cleared before the base revive so the next update walks the unit back to its spot if the
        // point is still enabled.
        this.m_isDefending = false;
        base.ReviveCallBack();
    }
    /// <summary>
    /// Dead units skip all defend logic. While the point is enabled the method returns early
    /// through base.UpdateInternal(m_isDefending); the release block below runs only when it is
    /// not.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {
        //pour le corps on fait ce qu'on fait normalement
        if (IsDead)
        {
            return base.UpdateInternal(stopMove);
        }

        //dans le cas où on a le droit de se déplacer
        CanMove = !this.m_isDefending;

        //défend la position en mode Idle.
        if (this.IsDefending())
        {
            if (!this.m_isDefending)
            {
                // Until arrival this runs on every frame, re-issuing the move and the size change.
                this.DefendCircleStart();
            }
            else
            {
                this.ForceTextureUpdate();
                // Once settled, Destination is pinned to the point itself rather than the offset
                // spot, with CanMove already false.
                Destination = m_currentCapturePoint.transform.position;
            }

            if (this.IsInPosition())
            {
                if (this.m_action == DefendingAction.None)
                {
                    // Search radius is ShootRange times RangeModifierSpecialWeapon, e.g. 10 and
                    // 1.5 give 15.
                    Unit unitFound = this.FindClosestUnit(this.Position, SoldiersManager.Instance.GetSquadEnemies(), this.TeamInformation.ShootRange * this.Infos.RangeModifierSpecialWeapon);
                    // A HeliPigment as closest unit counts as no target; ShootAt never damages one
                    // either.
                    if (unitFound == null || unitFound is HeliPigment)
                    {
                        //search
                        this.m_timerChangeDirection += Time.deltaTime;

                        // At 60 frames per second this passes 1.5 after about 91 frames.
                        if (this.m_timerChangeDirection > 1.5f)
                        {
                            float randomAngle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
                            LookAt(new Vector3(Mathf.Cos(randomAngle), 0.0f, Mathf.Sin(randomAngle)), false);

                            this.m_timerChangeDirection = 0.0f;
                        }

                        UnitAnimationWave waveAnimation = this.GetAnimation<UnitAnimationWave>();
                        if (waveAnimation == null)
                        {
                            // Added once, then kept alive by pushing TimeEnd 0.1 past Timer each
                            // frame, so it ends about 0.1 seconds after the unit stops idling.
                            this.Animations.Add(new UnitAnimationWave("WAITING", 0.1f, 0.05f, 5.0f, 0.0f, 1.0f));
                        }
                        else if (waveAnimation.Name == "WAITING")
                        {
                            waveAnimation.TimeEnd = waveAnimation.Timer + 0.1f;
                        }

                        if (this.m_spriteMuzzle != null)
                        {
                            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(this.m_spriteMuzzle);
                            this.m_spriteMuzzle = null;
                        }
                    }
                    else
                    {
                        // Only here does m_action leave None; ShootAction takes it on to Waiting
                        // and back, so at most one burst runs at a time.
                        this.m_action = DefendingAction.PrepareShooting;
                        this.m_action = DefendingAction.Shooting;

                        var direction = unitFound.GetHitPosition() - Position;
                        // Flattened so LookAt and the burst geometry ignore height differences.
                        direction.y = 0f;
                        LookAt(direction, true);
                        if (this.m_spriteMuzzle == null)
                        {
                            this.CreateMuzzleFlash(direction);
                        }
                        // Runs on the MercenaryMonoBehavior component with this frame's direction;
                        // a target that moves afterward is not followed.
                        this.GameObject.GetComponent<MercenaryMonoBehavior>().StartCoroutine(this.ShootAction(unitFound, direction));
                    }
                }

                // On every frame of a burst, keeps a fast SHOOTING wave and a red flash alive the
                // same way as the idle wave.
                if (this.m_action == DefendingAction.Shooting)
                {
                    UnitAnimationWave waveAnimation = this.GetAnimation<UnitAnimationWave>();
                    if (waveAnimation == null)
                    {
                        this.Animations.Add(new UnitAnimationWave("SHOOTING", 0.1f, 0.3f, 30.0f, 0.0f, 1.0f));
                    }
                    else if (waveAnimation.Name == "SHOOTING")
                    {
                        waveAnimation.TimeEnd = waveAnimation.Timer + 0.1f;
                    }

                    UnitAnimationFlash flashAnimation = this.GetAnimation<UnitAnimationFlash>();
                    if (flashAnimation == null)
                    {
                        this.Animations.Add(new UnitAnimationFlash("SHOOTINGFLASH", 0.0f, 0.1f, 0.5f, new Color(0.5f, 0.1f, 0.1f)));
                    }
                    else if (flashAnimation.Name == "SHOOTING")
                    {
                        flashAnimation.Durability = 0.1f;
                    }
                }

                if (this.m_spriteMuzzle != null)
                {
                    // Flicker: even frames draw 8x8 at alpha 0.8, odd frames 6x6 fully opaque.
                    if(Time.frameCount % 2 == 0)
                    {
                        this.m_spriteMuzzle.SetSizeXY(8f, 8f);
                        this.m_spriteMuzzle.SetColor(new Color(0f, 0f, 0f, 0.8f));
                    }
                    else
                    {
                        this.m_spriteMuzzle.SetSizeXY(6f, 6f);
                        this.m_spriteMuzzle.SetColor(new Color(0f, 0f, 0f, 1f));
                    }
                }
            }

            // Passing m_isDefending as stopMove keeps the unit still once settled, whatever the
            // caller passed.
            return base.UpdateInternal(this.m_isDefending);
        }
        else
        {
            if (this.m_isDefending)
            {
                AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
                AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");
            }
        }

        // Release happens only when CurrentPointIndex is 1 or less; otherwise m_isDefending stays
        // set and CanMove stays false.
        if (this.m_isDefending && CapturePoint.CurrentPointIndex <= 1)
        {
            UnitSizeX = m_mercenaryMonoBehavior.Infos.UnitSizeX;
            UnitSizeY = m_mercenaryMonoBehavior.Infos.UnitSizeY;

            // Cleared before SetDestination so the override does not record the value being
            // replayed.
            this.m_isDefending = false;
            SetDestination(ref m_lastDestination);
            this.m_currentCapturePoint = null;

            if (this.m_spriteMuzzle != null)
            {
                SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(this.m_spriteMuzzle);
                this.m_spriteMuzzle = null;
            }
        }

        return base.UpdateInternal(stopMove);
    }
    /// <summary>
    /// Binds to the current point, scales the unit by 1.5 and moves it to point plus
    /// m_offsetCircle; m_isDefending is still false here, so this move is not saved in
    /// m_lastDestination.
    /// </summary>
    private void DefendCircleStart()
    {
        AudioController.Play("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        this.m_currentCapturePoint = CapturePoint.CurrentPoint;
        UnitSizeX = m_mercenaryMonoBehavior.Infos.UnitSizeX * 1.5f;
        UnitSizeY = m_mercenaryMonoBehavior.Infos.UnitSizeY * 1.5f;

        Vector3 destinationPoint = this.m_currentCapturePoint.transform.position + this.m_offsetCircle;
        SetDestination(ref destinationPoint);
    }

    protected override void DestinationReached()
    {
        // Arrival counts as settling only while the point is enabled; the base method is not
        // called.
        if (this.IsDefending())
        {
            this.m_isDefending = true;                
        }
    }

    public override bool SetDestination(ref Vector3 destination)
    {
        // Moves ordered after settling are saved and still passed to the base, so only the last
        // one is replayed on release.
        if (this.m_isDefending)
        {
            m_lastDestination = destination;
        }
        return base.SetDestination(ref destination);
    }

    /// <summary>
    /// Fires 12 impacts 0.05 seconds apart, about 0.6 seconds, then waits SleepAfterShoot before a
    /// new search.
    /// </summary>
    IEnumerator ShootAction(Unit unitFound, Vector3 direction)
    {
        // Atan2(z, x) matches the Cos/Sin on x and z below, rebuilding the same horizontal
        // direction.
        var angle = Mathf.Atan2(direction.z, direction.x);
        var distance = direction.magnitude;

        var nbShoot = 12;
        var coolDown = 0.05f;
        List<float> ranges = new List<float>();
        for (int i = 0; i < nbShoot; i++)
        {
            // Integer arguments give whole offsets from -6 to 9; sorting walks impacts outward.
            // Example: a target 10 away puts impacts between 4 and 19 units out.
            ranges.Add(UnityEngine.Random.Range(-6, 10));
        }
        ranges.Sort();

        AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        AudioController.Play("Fight_Merc_Schwarzy_Shooting_Lp");
        for (int i = 0; i < nbShoot; i++)
        {
            // Each shot is spread by up to 3 degrees either side.
            var currentAngle = angle + UnityEngine.Random.Range(-3f / 180f * Mathf.PI, 3f / 180f * Mathf.PI);
            var position = Position + new Vector3(Mathf.Cos(currentAngle), 0f, Mathf.Sin(currentAngle)) * (distance + ranges[i]);
            this.ShootAt(position);
            yield return new WaitForSeconds(coolDown);
        }
        AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");
        AudioController.Play("Fol_Merc_Schwarzy_GatlingStatic_Lp");

        if (this.m_spriteMuzzle != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(this.m_spriteMuzzle);
            this.m_spriteMuzzle = null;
        }

        // Waiting blocks both target search and the shooting animations until the pause ends.
        this.m_action = DefendingAction.Waiting;
        yield return new WaitForSeconds(Infos.SleepAfterShoot);
        this.m_timerChangeDirection = 0.0f;
        this.m_action = DefendingAction.None;
    }

    public bool IsDefending()
    {
        bool test = true;
        
        // Depends only on the current capture point, not on position or m_isDefending.
        return CapturePoint.CurrentPoint != null && CapturePoint.CurrentPoint.Enabled == test;
    }

    private bool IsInPosition()
    {
        // Uses m_currentCapturePoint, set by DefendCircleStart earlier in the same update.
        return Vector3.Distance(this.m_currentCapturePoint.transform.position + this.m_offsetCircle, this.Position) < 0.5f;
    }

    /// <summary>
    /// Spawns a pooled explosion at the impact and deals DamagePerShot to each enemy within
    /// RangePerShot horizontally; one unit can be hit by several shots.
    /// </summary>
    private void ShootAt(Vector3 position)
    {
        AudioController.Play("Fight_Merc_Schwarzy_Ricochets");

        GameObject smallExplosion = PoolManager.Spawn(Resources.Load("Feedbacks/LittleExplosion") as GameObject, position, Quaternion.identity);

        List<Squad> squadEnemies = SoldiersManager.Instance.GetSquadEnemies();

        foreach (Squad squad in squadEnemies)
        {
            // Walks backward, so if Hit removes the current unit the ones still to visit keep
            // their indices.
            for (int iUnit = squad.Units.Count - 1; iUnit >= 0; iUnit--)
            {
                var unit = squad.Units[iUnit];

                if (unit is HeliPigment)
                {
                    continue;
                }

                // Compares squared horizontal distance with RangePerShot squared, e.g. 2 gives 4,
                // avoiding a square root.
                if (GenericTool.GetDistanceWithoutYSq(unit.Position, position) < this.Infos.RangePerShot * this.Infos.RangePerShot)
                {
                    unit.Hit(this.Infos.DamagePerShot);
                }
            }
        }
    }

    private void CreateMuzzleFlash(Vector3 direction)
    {
        float height = 3.9f;
        float lenght = 4.5f;
        // Atan2(x, z) measures from +z toward +x, unlike ShootAction; AngleToFixDirection's
        // sectors assume this order.
        direction = this.AngleToFixDirection(Mathf.Atan2(direction.x, direction.z));
        this.m_muzzleDirection = direction;
        this.m_spriteMuzzle = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(3.5f, 3.5f, "Machine_Gun_0002", Position + new Vector3(0f, height, 0f) + this.m_muzzleDirection * lenght);
        this.m_spriteMuzzle.Anchor = Sprite.EnumAnchor.Center;
        this.m_spriteMuzzle.SetPosition(Position + new Vector3(0f, height, 0f) + this.m_muzzleDirection * lenght, true);
        // Draw order comes from the ground point under the flash, without the 3.9 height.
        this.m_spriteMuzzle.SetDrawLayerFromPosition(Position + this.m_muzzleDirection * lenght);
        this.m_spriteMuzzle.hidden = false;
        this.m_spriteMuzzle.SetColor(Color.black);
        this.m_spriteMuzzle.SetSizeXY(6f, 6f);
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdatePositions();
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdateBounds();
    }

    protected override void InternalKill()
    {
        base.InternalKill();
        // Clears the flash and both sound loops, since death can come mid-burst or while settled.
        if (this.m_spriteMuzzle != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(this.m_spriteMuzzle);
            this.m_spriteMuzzle = null;
        }

        AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");
    }

    /// <summary>
    /// Shifts the angle by -45 degrees, wraps values below -180 into [-180, 180), and returns one
    /// of eight offsets for 45-degree sectors. Example: facing +x gives 90, shifted to 45,
    /// returning (0.2, 0, -0.55); facing +z gives -45, returning (-0.5, 0, 0.2).
    /// </summary>
    private Vector3 AngleToFixDirection(float angle)
    {
        float fixAngle = 45f / 180f * Mathf.PI;
        angle -= fixAngle;
        if (angle < -Mathf.PI)
        {
            angle += Mathf.PI * 2f;
        }

        if (angle < 22.5f / 180f * Mathf.PI && angle >= 0f)
        {
            return new Vector3(0.40f, 0f, 0.35f);
        }
        else if (angle < 67.5f / 180f * Mathf.PI && angle >= 0f)
        {
            return new Vector3(0.2f, 0f, -0.55f);
        }
        else if (angle < 112.5f / 180f * Mathf.PI && angle >= 0f)
        {
            return new Vector3(0.0f, 0f, -0.95f);
        }
        else if (angle < 157.5f / 180f * Mathf.PI && angle >= 0f)
        {
            return new Vector3(-0.45f, 0f, -1.20f);
        }
        else if (angle >= 157.5f / 180f * Mathf.PI && angle <= 180f / 180f * Mathf.PI)
        {
            return new Vector3(-1f, 0f, -1.05f);
        }
        //angle < 0
        else if (angle > -22.5f / 180f * Mathf.PI)
        {
            return new Vector3(0.40f, 0f, 0.35f);
        }
        else if (angle > -67.5f / 180f * Mathf.PI)
        {
            return new Vector3(-.5f, 0f, 0.2f);
        }
        else if (angle > -112.5f / 180f * Mathf.PI)
        {
            return new Vector3(-0.85f, 0f, -0.05f);
        }
        else if (angle > -157.5f / 180f * Mathf.PI)
        {
            return new Vector3(-1.1f, 0f, -.45f);
        }
        else
        {
            return new Vector3(-1f, 0f, -1.05f);
        }
    }
}
