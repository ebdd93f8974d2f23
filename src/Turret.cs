/*
 * Runs a fixed turret unit each frame. It picks the nearest unit of squad list 0 that is within
 * range and not behind the "Not Walkable" layer, turns its turret part toward that unit, and
 * slides a ground warning marker along the barrel's heading toward the target's distance, drawing
 * dashed lines from turret to marker. Shoot fires at the marker's spot along a Bezier arc and
 * spawns a pooled shell aimed at the last target position. OnCorkEnabled disables the turret for a
 * cooldown, and UpdateCork ends it with an explosion and an AI reset. A shared fade timer and fade
 * value drive the marker sprites and every line colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

internal class Turret : Unit
{
    public delegate void OnDeathEvent(Turret turret);

    public Material LineVectorMaterial;

    public TurretMonoBehavior MTurret;

    /// <summary>
    /// Invoked once, at the very end of InternalKill, after the turret has left its squad.
    /// </summary>
    public OnDeathEvent OnDeath;

    private const float _targetFadeDuration = 1f;

    /// <summary>
    /// Scratch list that FindTarget clears and refills on each search, so it is never allocated
    /// again.
    /// </summary>
    private readonly List<Unit> m_unitsToShoot;

    /// <summary>
    /// Ground marker created in the constructor. Shoot and ThrowBullet aim at its position, not at
    /// the target itself.
    /// </summary>
    private readonly GameObject m_warningObject;

    private ScriptBehavior _scriptBehaviour;

    /// <summary>
    /// Fade amount from 0 to 1, written by UpdateTarget. At 0 the marker and lines are fully
    /// visible; at 1 the line opacity bottoms out at its 0.2 clamp and the transparent line alpha
    /// reaches zero.
    /// </summary>
    private float _targetFadeCurrentValue;

    /// <summary>
    /// Seconds left in a cork disable. While it is above zero, Shoot returns without firing.
    /// </summary>
    private float m_corkTimer;

    private float m_disableWarningTimer;

    private int m_initialLife;

    /// <summary>
    /// Target position stored by the last search, or null when none was found. UpdateAiming,
    /// UpdateWarning and ThrowBullet all do nothing while it is null.
    /// </summary>
    private Vector3? m_lastTargetPosition;

    private bool m_lookForTarget = true;

    private float m_oldDistance;

    /// <summary>
    /// Bezier control points filled in by Shoot and then handed to the shell by ThrowBullet, so
    /// ThrowBullet depends on Shoot running first.
    /// </summary>
    private Shell.ShellPathInfos m_shellPathInfos;

    /// <summary>
    /// Set to 1 second when a cork starts or ends. UpdateTarget refreshes the fade value only while
    /// this timer is above zero.
    /// </summary>
    private float m_targetFadeTimer;

    private VectorLine m_warningDashLine;

    /// <summary>
    /// Current distance of the marker from the turret along the barrel heading. It moves toward the
    /// target's distance by at most WarningSpeed units per second.
    /// </summary>
    private float m_warningDistance;

    private float? m_warningImageTimer;

    private VectorLine m_warningLine;

    /// <summary>
    /// Fading segment near the marker end, built by DrawLineFromWarning.
    /// </summary>
    private VectorLine m_warningLineE;

    private VectorLine m_warningLineP;

    private VectorLine m_warningLineTransparent;

   	public Turret()
    {
        this.m_unitsToShoot = new List<Unit>();
        // The marker starts at Position plus 0.1 up. InitializePosition places it again once the
        // real position is set.
        this.m_warningObject = GameObjectExtension.Instantiate("TargetTank", this.Position + new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        this.m_warningObject.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "Appear";
        this.m_warningObject.GetComponentInChildren<SpriteAnimable>().enabled = true;
    }

   	public override float Spacing
   	{
		get
		{
			return 2f;
		}
   	}

   	public override float Radius
    {
        get
        {
            return 2f;
        }
    }

    /// <summary>
    /// A turret never walks anywhere.
    /// </summary>
    public override bool HasDestination
    {
        get
        {
            return false;
        }
    }

    public override bool LookForTarget
    {
        get
        {
            return this.m_lookForTarget;
        }
        // The loop sound starts or stops only when the value actually changes. Setting the same
        // value again plays nothing.
        set
        {
            if (!this.m_lookForTarget && value)
            {
                this.PlayingLoopingSound = true;
            }
            else if (this.m_lookForTarget && !value)
            {
                this.PlayingLoopingSound = false;
            }
            this.m_lookForTarget = value;
        }
    }

    public bool PlayingLoopingSound
    {
        get
        {
            return this.m_soundLoop != null;
        }
        // Turning this on plays a start cue and keeps the loop handle. Turning it off stops the
        // loop, plays a stop cue and clears the handle. Re-setting the current state does nothing.
        set
        {
            if (value && !this.PlayingLoopingSound)
            {
                AudioController.Play("Fol_Veh_TurretGen_Start");
                this.m_soundLoop = AudioController.Play("Fol_Veh_TurretGen_Lp");
            }
            else if (!value && this.PlayingLoopingSound)
            {
                if (this.m_soundLoop != null)
                {
                    this.m_soundLoop.Stop();
                }
                AudioController.Play("Fol_Veh_TurretGen_Stop");
                this.m_soundLoop = null;
            }
        }
    }

    public GameObject WarningObject
    {
        get
        {
            return this.m_warningObject;
        }
    }

    /// <summary>
    /// The upgrade number picks both the prefab and the AI, e.g. itemUpgrade 2 loads "Turret2" and
    /// adds "TurretAI2". Squad-level shooting is disabled, and the first unit is placed at
    /// position.
    /// </summary>
    public static Squad Create(Vector3 position, int itemUpgrade)
    {
        Squad _squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Turret" + itemUpgrade), 100, Vector3.zero, null, 0, true, string.Empty, false, false, true, true);
        _squad.DisableShoot = true;
        _squad.FirstUnit.InitializePosition(position);
        _squad.AddAI("TurretAI" + itemUpgrade, 0.2f);
        return _squad;
    }

    /// <summary>
    /// Reads MTurret, so it needs InitializePosition to have assigned it. It hides the cork and
    /// paints the parts with both team colours.
    /// </summary>
    public override void Initialize()
    {
        this.m_initialLife = this.Life;
        this.SetMaterialColor();
        this.MTurret.Cork.SetActive(false);
        this.CylinderSize = 3.5f;
    }

    /// <summary>
    /// Works on a copy so the shared team values stay untouched. Range, area damage, damage and
    /// rate then come from the turret component, while Life and the other fields keep the team
    /// values.
    /// </summary>
    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        this.m_teamInformation = new TeamInformation(teamInfos);
        this.m_teamInformation.ShootRange = this.MTurret.Range;
        this.m_teamInformation.ShootAreaDamage = this.MTurret.ShootAreaDamage;
        this.m_teamInformation.ShootDamage = this.MTurret.ShootDamage;
        this.m_teamInformation.ShootRate = this.MTurret.ShootRate;
    }

    /// <summary>
    /// Animations still update after death; only the live steps stop. UpdateTarget runs first
    /// because aiming and the warning both read the target position it stores. Returns false on
    /// every path.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {
        this.UpdateAnimations();
        if (this.IsDead)
        {
            return false;
        }
        this.UpdateTarget();
        this.UpdateAiming();
        this.UpdateWarning();
        this.UpdateCork();
        return false;
    }

    private void UpdateTarget()
    {
        if (this.m_targetFadeTimer > 0f)
        {
            exSprite[] componentsInChildren = this.m_warningObject.transform.GetComponentsInChildren<exSprite>();
            // During a cork the value is 1 - timer, so it rises and the visuals fade out. After
            // the cork the value equals the timer, so it falls and they fade back in. Example: 0.3
            // s into a cork the timer is 0.7, the value is 0.3, and marker alpha is 1 - 0.24 =
            // 0.76.
            this._targetFadeCurrentValue = ((this.m_corkTimer > 0f) ? (1f - this.m_targetFadeTimer) : this.m_targetFadeTimer);
            foreach (exSprite exSprite in componentsInChildren)
            {
                Color color = exSprite.color;
                // Keeps each sprite's RGB and sets alpha from 1 (value 0) down to 0.2 (value 1) on
                // the renderer's material.
                exSprite.renderer.material.color = new Color(color.r, color.g, color.b, 1f - 0.8f * this._targetFadeCurrentValue);
            }
            this.m_targetFadeTimer -= Time.deltaTime;
            this.UpdateLineColors();
        }
        // When the search is off, the stored position is kept as it was, not cleared.
        if (!this.LookForTarget)
        {
            return;
        }
        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        this.FindTarget(squads);
        if (this.Target == null)
        {
            this.m_lastTargetPosition = null;
            return;
        }
        this.m_lastTargetPosition = this.Target.Position;
    }

    private void UpdateTimerWarning()
    {
    }

    private void UpdateWarning()
    {
        this.UpdateTimerWarning();
        if (!this.LookForTarget)
        {
            return;
        }
        if (!this.m_lastTargetPosition.HasValue)
        {
            return;
        }
        Vector3 offset = this.m_lastTargetPosition.Value - this.Position;
        offset.y = 0f;
        float magnitude = offset.magnitude;
        // Moves the marker distance one WarningSpeed step toward the flat target distance,
        // snapping to it once it is within one step. Example: WarningSpeed 15 on a 0.02 s frame
        // gives a 0.3 step, so 10 moves to 10.3 toward a target 12 away.
        float distanceToWarning = magnitude - this.m_warningDistance;
        if (distanceToWarning > Time.deltaTime * this.MTurret.WarningSpeed)
        {
            this.m_warningDistance += Time.deltaTime * this.MTurret.WarningSpeed;
        }
        else if (distanceToWarning < (0f - Time.deltaTime) * this.MTurret.WarningSpeed)
        {
            this.m_warningDistance -= Time.deltaTime * this.MTurret.WarningSpeed;
        }
        else
        {
            this.m_warningDistance = magnitude;
        }
        // The marker follows the turret part's forward direction on the ground plane, not the
        // direct bearing to the target, so it swings as UpdateAiming turns the turret. A child
        // named "Tourelle_" must exist.
        Transform turretTransform = this.GameObject.transform.FindChild("Tourelle_");
        Vector3 turretForward = turretTransform.rotation * Vector3.forward;
        float turretAngle = Mathf.Atan2(turretForward.z, turretForward.x);
        this.WarningObject.transform.position = turretTransform.position + new Vector3(Mathf.Cos(turretAngle) * this.m_warningDistance, 0f, Mathf.Sin(turretAngle) * this.m_warningDistance) + new Vector3(0f, 0.1f, 0f);
        Vector3 position = this.Position;
        offset = this.WarningObject.transform.position - this.Position;
        // For a nonzero offset the normalized magnitude is 1, so this tests for a marker more than
        // 5 units away; a zero offset gives 0 > 0 and draws nothing. The line starts 3.2 units out
        // at height 0.05 and stops 4.2 short of the marker, e.g. from 3.2 to 15.8 for a marker 20
        // away.
        if (offset.magnitude > offset.normalized.magnitude * 5f)
        {
            Vector3 lineEnd = position + offset - offset.normalized * 4.2f;
            lineEnd = new Vector3(lineEnd.x, this.WarningObject.transform.position.y, lineEnd.z);
            position = new Vector3(position.x, 0.05f, position.z);
            position += offset.normalized * 3.2f;
            this.DrawLineFeedback(position, lineEnd);
        }
    }

    private void UpdateLineColors()
    {
        this.UpdateLineColor();
        this.UpdateLineFromWarningColor();
    }

    /// <summary>
    /// The finish block runs once, on the frame the timer crosses zero. It plays "TurretShoot",
    /// spawns an explosion three times its normal size at the cork, hides the cork, sets State back
    /// to "None", resets the AI tree and restarts the 1 s fade so the visuals fade back in.
    /// </summary>
    private void UpdateCork()
    {
        if (this.m_corkTimer <= 0f)
        {
            return;
        }
        this.m_corkTimer -= Time.deltaTime;
        if (this.m_corkTimer <= 0f)
        {
            Animation animation = this.GameObject.GetComponentInChildren<Animation>();
            if (animation == null)
            {
                animation = this.GameObject.GetComponent<Animation>();
            }
            if (animation != null)
            {
                animation.Play("TurretShoot");
            }
            Vector3 position = this.MTurret.Cork.transform.position;
            GameObject explosion = GameObjectExtension.Instantiate("Feedbacks/Explosion", position, Quaternion.Euler(30f, 45f, 0f));
            explosion.transform.localScale *= 3f;
            AudioController.Play("Fight_Merc_CrocTourelles_CorkExplosion");
            this.MTurret.Cork.gameObject.SetActive(false);
            this.State = "None";
            this.Squad.AITree.Reset();
            this.m_targetFadeTimer = 1f;
        }
    }

    private void DrawLineFromWarning(Vector3 from, Vector3 to)
    {
        // Covers only the last quarter of from-to, from the 75% point to the end.
        Vector3[] endPoints = new Vector3[2]
        {
            Vector3.Lerp(from, to, 0.75f),
            Vector3.Lerp(from, to, 1f)
        };
        int vertexIndex = 0;
        int colorIndex = 0;
        int vertexCount = 50;
        Vector3[] vertices = new Vector3[vertexCount];
        Color[] colors = new Color[vertexCount / 2];
        // Steps back from the far end by 0.04 while above 0.15, which gives 22 segments. Alpha is
        // the step fraction times the clamped opacity, so segments grow fainter toward the 75%
        // point.
        for (float fraction = 1f; fraction > 0.15f; fraction -= 0.04f)
        {
            vertices[vertexIndex++] = Vector3.Lerp(endPoints[0], endPoints[1], fraction);
            vertices[vertexIndex++] = Vector3.Lerp(endPoints[0], endPoints[1], fraction - 0.04f);
            float opacity = Mathf.Clamp(1f - this._targetFadeCurrentValue, 0.2f, 1f);
            colors[colorIndex++] = new Color(150f, 150f, 150f, fraction * opacity);
        }
        // The mesh is created on the first call. Later calls only replace vertices and colours.
        if (this.m_warningLineE == null)
        {
            this.m_warningLineE = new VectorLine("LineVector", vertices, colors, this.LineVectorMaterial, 0.5f);
        }
        else
        {
            this.m_warningLineE.UpdateMesh(vertices);
            this.m_warningLineE.SetColors(colors);
        }
        // Drawn 0.01 above the height DrawLine uses.
        this.m_warningLineE.Draw3DFlat(to.y + 0.01f);
    }

    private void UpdateLineFromWarningColor()
    {
        int colorIndex = 0;
        int vertexCount = 50;
        Color[] colors = new Color[vertexCount / 2];
        for (float fraction = 1f; fraction > 0.15f; fraction -= 0.04f)
        {
            float opacity = Mathf.Clamp(1f - this._targetFadeCurrentValue, 0.2f, 1f);
            colors[colorIndex++] = new Color(150f, 150f, 150f, fraction * opacity);
        }
        if (this.m_warningLineE == null)
        {
            return;
        }
    }

    private void DrawLine(Vector3 from, Vector3 to)
    {
        // Existing lines are resized to 30 points before their meshes are replaced.
        int vertexCount = 30;
        if (this.m_warningLine != null)
        {
            this.m_warningLine.Resize(vertexCount);
        }
        if (this.m_warningLineTransparent != null)
        {
            this.m_warningLineTransparent.Resize(vertexCount);
        }
        Vector3[] lineVertices = new Vector3[vertexCount];
        Vector3[] lineVerticesTransparent = new Vector3[vertexCount];
        int vertexIndex = 0;
        int transparentVertexIndex = 0;
        Color color = new Color(150f, 150f, 150f, 1f);
        // The transparent line's single colour reaches zero alpha at fade value 1.
        Color transparentColor = new Color(150f, 150f, 150f, 0.1f * (1f - this._targetFadeCurrentValue));
        Color[] lineColors = new Color[vertexCount / 2];
        int colorIndex = 0;
        float distance = Vector3.Distance(to, from);
        float halfDistance = distance / 2f;
        float quarterDistance = distance / 4f;
        float num8 = 0f;
        float alpha = 1f;
        // Steps by 2/30 and skips the pass at 0. Each later pass adds an opaque segment from
        // fraction + 1/30 to fraction + 2/30 and a transparent one from fraction to fraction +
        // 1/30, so the two lines alternate as dashes along the span.
        for (float fraction = 0f; fraction < 1f; fraction += 2f / (float)vertexCount)
        {
            if (fraction < 1f && fraction > 0f)
            {
                if (Vector3.Distance(from, Vector3.Lerp(from, to, fraction + 1f / (float)vertexCount)) > quarterDistance + halfDistance)
                {
                    num8 = Vector3.Distance(from, Vector3.Lerp(to, from, fraction + 1f / (float)vertexCount));
                }
                else if (Vector3.Distance(from, Vector3.Lerp(from, to, fraction + 1f / (float)vertexCount)) < quarterDistance)
                {
                    num8 = Vector3.Distance(from, Vector3.Lerp(from, to, fraction + 1f / (float)vertexCount));
                }
                lineVertices[vertexIndex++] = Vector3.Lerp(from, to, fraction + 1f / (float)vertexCount);
                lineVertices[vertexIndex++] = Vector3.Lerp(from, to, fraction + 2f / (float)vertexCount);
                float opacity = Mathf.Clamp(1f - this._targetFadeCurrentValue, 0.2f, 1f);
                lineColors[colorIndex++] = new Color(150f, 150f, 150f, alpha * opacity);
                lineVerticesTransparent[transparentVertexIndex++] = Vector3.Lerp(from, to, fraction);
                lineVerticesTransparent[transparentVertexIndex++] = Vector3.Lerp(from, to, fraction + 1f / (float)vertexCount);
            }
        }
        // Both lines are created once and then refreshed in place each call.
        if (this.m_warningLine == null)
        {
            this.m_warningLine = new VectorLine("DashedWhiteLine", lineVertices, lineColors, this.LineVectorMaterial, 0.5f, LineType.Discrete);
        }
        else
        {
            this.m_warningLine.UpdateMesh(lineVertices);
            this.m_warningLine.SetColors(lineColors);
        }
        this.m_warningLine.Draw3DFlat(to.y);
        if (this.m_warningLineTransparent == null)
        {
            this.m_warningLineTransparent = new VectorLine("WhiteTransparentDashedLine", lineVerticesTransparent, transparentColor, this.LineVectorMaterial, 0.5f, LineType.Discrete);
        }
        else
        {
            this.m_warningLineTransparent.UpdateMesh(lineVerticesTransparent);
            this.m_warningLineTransparent.SetColor(transparentColor);
        }
        this.m_warningLineTransparent.Draw3DFlat(to.y);
    }

    /// <summary>
    /// Rebuilds the same colours DrawLine uses from the current fade value and applies them to
    /// lines that already exist, without touching vertices, so the fade shows without a redraw. It
    /// stops at the first line that has not been created yet.
    /// </summary>
    private void UpdateLineColor()
    {
        int vertexCount = 30;
        Color white = new Color(150f, 150f, 150f, 0.1f * (1f - this._targetFadeCurrentValue));
        Color[] colors = new Color[vertexCount / 2];
        int colorIndex = 0;
        float alpha = 1f;
        for (float fraction = 0f; fraction < 1f; fraction += 2f / (float)vertexCount)
        {
            if (fraction < 1f && fraction > 0f)
            {
                float opacity = Mathf.Clamp(1f - this._targetFadeCurrentValue, 0.2f, 1f);
                colors[colorIndex++] = new Color(150f, 150f, 150f, alpha * opacity);
            }
        }
        if (this.m_warningLine == null)
        {
            return;
        }
        this.m_warningLine.SetColors(colors);
        if (this.m_warningLineTransparent == null)
        {
            return;
        }
        this.m_warningLineTransparent.SetColor(white);
    }

    private float CalculateDistanceBetweenTwoPoints(Vector3 p1, Vector3 p2)
    {
        return Mathf.Sqrt((p2.x - p1.x) * (p2.x - p1.x) - (p2.y - p1.y) * (p2.y - p1.y));
    }

    private void DrawLineFeedback(Vector3 from, Vector3 to)
    {
        // The end segment is drawn first, then the dashed pair over the same span.
        this.DrawLineFromWarning(from, to);
        this.DrawLine(from, to);
    }

    private void UpdateAiming()
    {
        if (!this.LookForTarget)
        {
            return;
        }
        if (!this.m_lastTargetPosition.HasValue)
        {
            return;
        }
        Vector3 toTarget = this.m_lastTargetPosition.Value - this.Position;
        Transform baseTransform = this.GameObject.transform.FindChild("Base_");
        Transform turretTransform = this.GameObject.transform.FindChild("Tourelle_");
        // Within 2 either side of the target bearing the turret holds still. Otherwise it turns
        // about the base's position at MaxRotationSpeed × 100 degrees per second, e.g. the default
        // 2 gives 200 degrees per second, or 4 degrees on a 0.02 s frame.
        float angleToTarget = GenericTool.AngleSigned(turretTransform.rotation * Vector3.forward, toTarget, Vector3.up);
        bool rotated = false;
        if (angleToTarget > 2f)
        {
            turretTransform.RotateAround(baseTransform.position, Vector3.up, this.MTurret.MaxRotationSpeed * 100f * Time.deltaTime);
            rotated = true;
        }
        else if (angleToTarget < -2f)
        {
            turretTransform.RotateAround(baseTransform.position, Vector3.up, (0f - this.MTurret.MaxRotationSpeed) * 100f * Time.deltaTime);
            rotated = true;
        }
        // Each cog spins at 180 degrees per second, in opposite directions, with the sense set by
        // which way the turret turns.
        if (rotated && this.MTurret.Cog != null)
        {
            this.MTurret.Cog.eulerAngles = new Vector3(0f, this.MTurret.Cog.eulerAngles.y - Mathf.Sign(angleToTarget) * 180f * Time.deltaTime, 0f);
        }
        if (rotated && this.MTurret.Cog2 != null)
        {
            this.MTurret.Cog2.eulerAngles = new Vector3(0f, this.MTurret.Cog2.eulerAngles.y + Mathf.Sign(angleToTarget) * 180f * Time.deltaTime, 0f);
        }
    }

    public override void Stop()
    {
    }

    public override void InitializePosition(Vector3 position)
    {
        this.GameObject.transform.position = position;
        this.Position = position;
        this.WarningObject.transform.position = this.Position + new Vector3(0f, 0.1f, 0f);
        // Assigns MTurret, which Initialize, SetTeamInformation and every update step read.
        this.MTurret = this.GameObject.GetComponent<TurretMonoBehavior>();
    }

    protected override void InternalKill()
    {
        // Frees all four line meshes before the rest of the death handling.
        VectorLine.Destroy(ref this.m_warningLine);
        VectorLine.Destroy(ref this.m_warningLineTransparent);
        VectorLine.Destroy(ref this.m_warningLineE);
        VectorLine.Destroy(ref this.m_warningLineP);
        this.WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Disappear");
        // The squad's centre of mass is recomputed while this unit is still a member; removal
        // comes later.
        this.Squad.ComputeCenterOfMass();
        AudioController.Play("Fol_Veh_TurretGen_Death");
        if (this.m_soundLoop != null)
        {
            this.m_soundLoop.Stop();
        }
        this.GameObject.animation.Play("TurretDie");
        this.GameObject.GetComponentInChildren<TurretDead>().ThrowCanon();
        MeshRenderer[] componentsInChildren = this.GameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in componentsInChildren)
        {
            meshRenderer.material.color = new Color(0f, 0f, 0f, 1f);
        }
        GameObject original = GameObjectExtension.Instantiate("Feedbacks/Smoke", this.Position, Quaternion.identity);
        this.Squad.Remove(this);
        // The marker plays "Disappear" and is removed by DestroyDelay after 2 seconds.
        this.WarningObject.AddComponent<DestroyDelay>();
        this.WarningObject.GetComponent<DestroyDelay>().TimeToLive_s = 2f;
        this.OnKillArmoredUnit();
        this.ResetColorVehicle();
        if (this.OnDeath != null)
        {
            // Raised last, after squad removal and the vehicle colour reset.
            this.OnDeath(this);
        }
    }

    public override void Shoot()
    {
        // A corked turret does not fire, even if the AI calls this.
        if (m_corkTimer > 0f)
        {
            return;
        }
        Vector3 direction = this.WarningObject.transform.position - this.Position;
        direction.y = 0f;
        float distance = direction.magnitude;
        direction.Normalize();
        // Cubic Bezier from 2 units out and 3 up, with the start handle 5 further along and 2
        // higher, ending at the marker with the end handle 1 unit back and 8 up.
        this.m_shellPathInfos.PositionStart = this.Position + direction * 2f + new Vector3(0f, 3f, 0f);
        this.m_shellPathInfos.AnchorStart = this.m_shellPathInfos.PositionStart + direction * 5f + new Vector3(0f, 2f, 0f);
        this.m_shellPathInfos.PositionEnd = this.WarningObject.transform.position;
        this.m_shellPathInfos.AnchorEnd = this.m_shellPathInfos.PositionEnd - direction + new Vector3(0f, 8f, 0f);
        // Drops a trail object at t = 2/18 through 17/18, sixteen in all, leaving the ends clear.
        for (int i = 2; (float)i < 18f; i++)
        {
            Vector3 bezierPoint3D = VectorLine.GetBezierPoint3D(ref this.m_shellPathInfos.PositionStart, ref this.m_shellPathInfos.AnchorStart, ref this.m_shellPathInfos.PositionEnd, ref this.m_shellPathInfos.AnchorEnd, (float)i / 18f);
            GameObjectExtension.Instantiate("Feedbacks/ShootLine", bezierPoint3D, Quaternion.identity);
        }
        int num2 = (int)distance;
        // Uses the path just built, so this must follow the control-point setup.
        this.ThrowBullet();
    }

    public override void ShowWarning()
    {
        this.WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Shoot");
    }

    private void ThrowBullet()
    {
        // Does nothing when no target position is stored.
        if (!this.m_lastTargetPosition.HasValue)
        {
            return;
        }
        Vector3 direction = this.WarningObject.transform.position - this.Position;
        direction.y = 0f;
        float magnitude = direction.magnitude;
        direction.Normalize();
        Vector3 position = this.Position;
        // The shell spawns 1.1 units high, above the turret's position.
        position.y = 1f;
        GameObject shellObject = PoolManager.Spawn(Resources.Load("Soldiers/Shell1") as GameObject);
        shellObject.transform.position = position + new Vector3(0f, 0.1f, 0f);
        shellObject.SetActive(true);
        shellObject.GetComponentInChildren<Renderer>().enabled = true;
        shellObject.GetComponent<Shell>().Target = this.m_lastTargetPosition.Value;
        shellObject.GetComponent<Shell>().Damage = this.TeamInformation.ShootDamage;
        shellObject.GetComponent<Shell>().AreaDamage = this.TeamInformation.ShootAreaDamage;
        float speed = 45f;
        shellObject.GetComponent<Shell>().PathInfos = this.m_shellPathInfos;
        // Lifetime is the flat marker distance divided by 45, e.g. a marker 18 units away gives
        // 0.4 s.
        shellObject.GetComponent<Shell>().LifeTime = magnitude / speed;
        shellObject.GetComponent<Shell>().Initialize();
        shellObject.AddComponent<MacroItemInformation>().MacroTileIndex = this.Squad.MacroItemInformations.MacroTileIndex;
        // Clearing Target makes the next FindTarget run a full search. ShootTimer is reset to
        // ShootRate.
        this.Target = null;
        this.ShootTimer = this.TeamInformation.ShootRate;
    }

    public override void FindTarget(List<Squad> squadsInRange)
    {
        // Searches at most every 0.1 s, and waits 0.3 s after a blocked line of sight.
        if (this.TimeNextTargetCheck > Time.time)
        {
            return;
        }
        // Keeps the current target while it is within flat range and is either alive or a leader.
        if (this.Target != null && (this.Target.IsLeader || !this.Target.IsDead))
        {
            Vector3 targetOffset = this.Target.Position - this.Position;
            targetOffset.y = 0f;
            if (targetOffset.sqrMagnitude < this.TeamInformation.ShootRange * this.TeamInformation.ShootRange)
            {
                return;
            }
        }
        this.m_unitsToShoot.Clear();
        for (int i = 0; i < squadsInRange.Count; i++)
        {
            this.m_unitsToShoot.AddRange(squadsInRange[i].Units);
        }
        this.Target = null;
        Vector3 closestOffset = Vector3.zero;
        Vector3 offset = Vector3.zero;
        // Starts at float.MaxValue so the first unit in range always wins.
        float closestSqrDistance = 3.40282347E+38f;
        for (int j = 0; j < this.m_unitsToShoot.Count; j++)
        {
            Unit unit = this.m_unitsToShoot[j];
            if (unit == null)
            {
                continue;
            }
            offset = unit.Position - this.Position;
            offset.y = 0f;
            float sqrMagnitude = offset.sqrMagnitude;
            // Compares squared horizontal distances against ShootRange squared, so no square root
            // is taken per unit, and keeps the closest one.
            if (sqrMagnitude < this.TeamInformation.ShootRange * this.TeamInformation.ShootRange && sqrMagnitude < closestSqrDistance)
            {
                closestSqrDistance = sqrMagnitude;
                closestOffset = offset;
                this.Target = unit;
            }
        }
        this.TimeNextTargetCheck = Time.time + 0.1f;
        if (this.Target != null)
        {
            Ray ray = new Ray(this.Position, closestOffset);
            // Casts from Position along the flat offset for the target's distance. Any hit on the
            // "Not Walkable" layer drops the target.
            if (Physics.Raycast(ray, Mathf.Sqrt(closestSqrDistance), 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                this.Target = null;
                this.TimeNextTargetCheck = Time.time + 0.3f;
            }
        }
    }

    /// <summary>
    /// Sets both colour slots on the base, turret and cannon materials.
    /// </summary>
    protected void SetMaterialColor()
    {
        this.MTurret.Base.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        this.MTurret.Base.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        this.MTurret.Turret.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        this.MTurret.Turret.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        this.MTurret.Canon.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        this.MTurret.Canon.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
    }

    protected void SetPaintingPercent(float remainingLifePercent)
	{
        Color my = GameTools.PlayerColor;
        Color their = GameTools.EnemyColor;
        // The remaining life fraction reaches the shader as the enemy colour's alpha; the player
        // colour stays unchanged.
        their.a = remainingLifePercent;
        this.MTurret.Base.renderer.material.SetColor("_MyColor", my);
        this.MTurret.Base.renderer.material.SetColor("_TheirColor", their);
        this.MTurret.Turret.renderer.material.SetColor("_MyColor", my);
        this.MTurret.Turret.renderer.material.SetColor("_TheirColor", their);
        this.MTurret.Canon.renderer.material.SetColor("_MyColor", my);
        this.MTurret.Canon.renderer.material.SetColor("_TheirColor", their);
	}

    protected override void InternalHit()
    {
        // Life 50 of an initial 100 gives 0.5 as that alpha.
        float remainingLifePercent = (float)this.Life / (float)this.MTurret.InitialLife;
        this.SetPaintingPercent(remainingLifePercent);
        // A hit animation is added only when none is already in the list, so repeated hits do not
        // stack.
        if (this.GetAnimation<UnitAnimationHit>() == null)
        {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

    /// <summary>
    /// Sets State to "Disabled", resets the AI, shows the cork and starts the fade-out. The
    /// cooldown both starts the cork countdown and is added to ShootTimer.
    /// </summary>
    public void OnCorkEnabled(float cooldown)
    {
        this.State = "Disabled";
        this.Squad.AITree.Reset();
        this.MTurret.Cork.gameObject.SetActive(true);
        this.m_targetFadeTimer = 1f;
        this.m_corkTimer = cooldown;
        this.ShootTimer += cooldown;
    }
}
