using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

internal class Turret : Unit
{
    public delegate void OnDeathEvent(Turret turret);

    public Material LineVectorMaterial;

    public TurretMonoBehavior MTurret;

    public OnDeathEvent OnDeath;

    private const float _targetFadeDuration = 1f;

    private readonly List<Unit> m_unitsToShoot;

    private readonly GameObject m_warningObject;

    private ScriptBehavior _scriptBehaviour;

    private float _targetFadeCurrentValue;

    private float m_corkTimer;

    private float m_disableWarningTimer;

    private int m_initialLife;

    private Vector3? m_lastTargetPosition;

    private bool m_lookForTarget = true;

    private float m_oldDistance;

    private Shell.ShellPathInfos m_shellPathInfos;

    private float m_targetFadeTimer;

    private VectorLine m_warningDashLine;

    private float m_warningDistance;

    private float? m_warningImageTimer;

    private VectorLine m_warningLine;

    private VectorLine m_warningLineE;

    private VectorLine m_warningLineP;

    private VectorLine m_warningLineTransparent;

   	public Turret()
    {
        this.m_unitsToShoot = new List<Unit>();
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

    public static Squad Create(Vector3 position, int itemUpgrade)
    {
        Squad _squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Turret" + itemUpgrade), 100, Vector3.zero, null, 0, true, string.Empty, false, false, true, true);
        _squad.DisableShoot = true;
        _squad.FirstUnit.InitializePosition(position);
        _squad.AddAI("TurretAI" + itemUpgrade, 0.2f);
        return _squad;
    }

    public override void Initialize()
    {
        this.m_initialLife = this.Life;
        this.SetMaterialColor();
        this.MTurret.Cork.SetActive(false);
        this.CylinderSize = 3.5f;
    }

    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        this.m_teamInformation = new TeamInformation(teamInfos);
        this.m_teamInformation.ShootRange = this.MTurret.Range;
        this.m_teamInformation.ShootAreaDamage = this.MTurret.ShootAreaDamage;
        this.m_teamInformation.ShootDamage = this.MTurret.ShootDamage;
        this.m_teamInformation.ShootRate = this.MTurret.ShootRate;
    }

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
            this._targetFadeCurrentValue = ((this.m_corkTimer > 0f) ? (1f - this.m_targetFadeTimer) : this.m_targetFadeTimer);
            exSprite[] array = componentsInChildren;
            foreach (exSprite exSprite in array)
            {
                Color color = exSprite.color;
                exSprite.renderer.material.color = new Color(color.r, color.g, color.b, 1f - 0.8f * this._targetFadeCurrentValue);
            }
            this.m_targetFadeTimer -= Time.deltaTime;
            this.UpdateLineColors();
        }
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
        Vector3? vector = this.m_lastTargetPosition;
        if (!vector.HasValue)
        {
            return;
        }
        Vector3 vector2 = this.m_lastTargetPosition.Value - this.Position;
        vector2.y = 0f;
        float magnitude = vector2.magnitude;
        float num = magnitude - this.m_warningDistance;
        if (num > Time.deltaTime * this.MTurret.WarningSpeed)
        {
            this.m_warningDistance += Time.deltaTime * this.MTurret.WarningSpeed;
        }
        else if (num < (0f - Time.deltaTime) * this.MTurret.WarningSpeed)
        {
            this.m_warningDistance -= Time.deltaTime * this.MTurret.WarningSpeed;
        }
        else
        {
            this.m_warningDistance = magnitude;
        }
        Transform transform = this.GameObject.transform.FindChild("Tourelle_");
        Vector3 vector3 = transform.rotation * Vector3.forward;
        float num2 = Mathf.Atan2(vector3.z, vector3.x);
        this.WarningObject.transform.position = transform.position + new Vector3(Mathf.Cos(num2) * this.m_warningDistance, 0f, Mathf.Sin(num2) * this.m_warningDistance) + new Vector3(0f, 0.1f, 0f);
        Vector3 position = this.Position;
        vector2 = this.WarningObject.transform.position - this.Position;
        if (vector2.magnitude > vector2.normalized.magnitude * 5f)
        {
            Vector3 vector4 = position + vector2 - vector2.normalized * 4.2f;
            vector4 = new Vector3(vector4.x, this.WarningObject.transform.position.y, vector4.z);
            position = new Vector3(position.x, 0.05f, position.z);
            position += vector2.normalized * 3.2f;
            this.DrawLineFeedback(position, vector4);
        }
    }

    private void UpdateLineColors()
    {
        this.UpdateLineColor();
        this.UpdateLineFromWarningColor();
    }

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
            GameObject gameObject = GameObjectExtension.Instantiate("Feedbacks/Explosion", position, Quaternion.Euler(30f, 45f, 0f));
            gameObject.transform.localScale *= 3f;
            AudioController.Play("Fight_Merc_CrocTourelles_CorkExplosion");
            this.MTurret.Cork.gameObject.SetActive(false);
            this.State = "None";
            this.Squad.AITree.Reset();
            this.m_targetFadeTimer = 1f;
        }
    }

    private void DrawLineFromWarning(Vector3 from, Vector3 to)
    {
        Vector3[] array = new Vector3[2]
        {
            Vector3.Lerp(from, to, 0.75f),
            Vector3.Lerp(from, to, 1f)
        };
        int num = 0;
        int num2 = 0;
        int num3 = 50;
        Vector3[] array2 = new Vector3[num3];
        Color[] array3 = new Color[num3 / 2];
        for (float num4 = 1f; num4 > 0.15f; num4 -= 0.04f)
        {
            array2[num++] = Vector3.Lerp(array[0], array[1], num4);
            array2[num++] = Vector3.Lerp(array[0], array[1], num4 - 0.04f);
            float b = Mathf.Clamp(1f - this._targetFadeCurrentValue, 0.2f, 1f);
            array3[num2++] = new Color(150f, 150f, 150f, num4 * b);
        }
        if (this.m_warningLineE == null)
        {
            this.m_warningLineE = new VectorLine("LineVector", array2, array3, this.LineVectorMaterial, 0.5f);
        }
        else
        {
            this.m_warningLineE.UpdateMesh(array2);
            this.m_warningLineE.SetColors(array3);
        }
        this.m_warningLineE.Draw3DFlat(to.y + 0.01f);
    }

    private void UpdateLineFromWarningColor()
    {
        int num = 0;
        int num2 = 50;
        Color[] array = new Color[num2 / 2];
        for (float num3 = 1f; num3 > 0.15f; num3 -= 0.04f)
        {
            float b = Mathf.Clamp(1f - this._targetFadeCurrentValue, 0.2f, 1f);
            array[num++] = new Color(150f, 150f, 150f, num3 * b);
        }
        if (this.m_warningLineE == null)
        {
            return;
        }
    }

    private void DrawLine(Vector3 from, Vector3 to)
    {
        int num = 30;
        if (this.m_warningLine != null)
        {
            this.m_warningLine.Resize(num);
        }
        if (this.m_warningLineTransparent != null)
        {
            this.m_warningLineTransparent.Resize(num);
        }
        Vector3[] lineVertices = new Vector3[num];
        Vector3[] lineVerticesTransparent = new Vector3[num];
        int num2 = 0;
        int num3 = 0;
        Color color = new Color(150f, 150f, 150f, 1f);
        Color color2 = new Color(150f, 150f, 150f, 0.1f * (1f - this._targetFadeCurrentValue));
        Color[] lineColors = new Color[num / 2];
        int num4 = 0;
        float num5 = Vector3.Distance(to, from);
        float num6 = num5 / 2f;
        float num7 = num5 / 4f;
        float num8 = 0f;
        float num9 = 1f;
        for (float num10 = 0f; num10 < 1f; num10 += 2f / (float)num)
        {
            if (num10 < 1f && num10 > 0f)
            {
                if (Vector3.Distance(from, Vector3.Lerp(from, to, num10 + 1f / (float)num)) > num7 + num6)
                {
                    num8 = Vector3.Distance(from, Vector3.Lerp(to, from, num10 + 1f / (float)num));
                }
                else if (Vector3.Distance(from, Vector3.Lerp(from, to, num10 + 1f / (float)num)) < num7)
                {
                    num8 = Vector3.Distance(from, Vector3.Lerp(from, to, num10 + 1f / (float)num));
                }
                lineVertices[num2++] = Vector3.Lerp(from, to, num10 + 1f / (float)num);
                lineVertices[num2++] = Vector3.Lerp(from, to, num10 + 2f / (float)num);
                float b = Mathf.Clamp(1f - this._targetFadeCurrentValue, 0.2f, 1f);
                lineColors[num4++] = new Color(150f, 150f, 150f, num9 * b);
                lineVerticesTransparent[num3++] = Vector3.Lerp(from, to, num10);
                lineVerticesTransparent[num3++] = Vector3.Lerp(from, to, num10 + 1f / (float)num);
            }
        }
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
            this.m_warningLineTransparent = new VectorLine("WhiteTransparentDashedLine", lineVerticesTransparent, color2, this.LineVectorMaterial, 0.5f, LineType.Discrete);
        }
        else
        {
            this.m_warningLineTransparent.UpdateMesh(lineVerticesTransparent);
            this.m_warningLineTransparent.SetColor(color2);
        }
        this.m_warningLineTransparent.Draw3DFlat(to.y);
    }

    private void UpdateLineColor()
    {
        int num = 30;
        Color white = new Color(150f, 150f, 150f, 0.1f * (1f - this._targetFadeCurrentValue));
        Color[] array = new Color[num / 2];
        int num2 = 0;
        float num3 = 1f;
        for (float num4 = 0f; num4 < 1f; num4 += 2f / (float)num)
        {
            if (num4 < 1f && num4 > 0f)
            {
                float b = Mathf.Clamp(1f - this._targetFadeCurrentValue, 0.2f, 1f);
                array[num2++] = new Color(150f, 150f, 150f, num3 * b);
            }
        }
        if (this.m_warningLine == null)
        {
            return;
        }
        this.m_warningLine.SetColors(array);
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
        this.DrawLineFromWarning(from, to);
        this.DrawLine(from, to);
    }

    private void UpdateAiming()
    {
        if (!this.LookForTarget)
        {
            return;
        }
        Vector3? vector = this.m_lastTargetPosition;
        if (!vector.HasValue)
        {
            return;
        }
        Vector3 vector2 = this.m_lastTargetPosition.Value - this.Position;
        Transform transform = this.GameObject.transform.FindChild("Base_");
        Transform transform2 = this.GameObject.transform.FindChild("Tourelle_");
        float num = GenericTool.AngleSigned(transform2.rotation * Vector3.forward, vector2, Vector3.up);
        bool flag = false;
        if (num > 2f)
        {
            transform2.RotateAround(transform.position, Vector3.up, this.MTurret.MaxRotationSpeed * 100f * Time.deltaTime);
            flag = true;
        }
        else if (num < -2f)
        {
            transform2.RotateAround(transform.position, Vector3.up, (0f - this.MTurret.MaxRotationSpeed) * 100f * Time.deltaTime);
            flag = true;
        }
        if (flag && this.MTurret.Cog != null)
        {
            this.MTurret.Cog.eulerAngles = new Vector3(0f, this.MTurret.Cog.eulerAngles.y - Mathf.Sign(num) * 180f * Time.deltaTime, 0f);
        }
        if (flag && this.MTurret.Cog2 != null)
        {
            this.MTurret.Cog2.eulerAngles = new Vector3(0f, this.MTurret.Cog2.eulerAngles.y + Mathf.Sign(num) * 180f * Time.deltaTime, 0f);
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
        this.MTurret = this.GameObject.GetComponent<TurretMonoBehavior>();
    }

    protected override void InternalKill()
    {
        VectorLine.Destroy(ref this.m_warningLine);
        VectorLine.Destroy(ref this.m_warningLineTransparent);
        VectorLine.Destroy(ref this.m_warningLineE);
        VectorLine.Destroy(ref this.m_warningLineP);
        this.WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Disappear");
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
        this.WarningObject.AddComponent<DestroyDelay>();
        this.WarningObject.GetComponent<DestroyDelay>().TimeToLive_s = 2f;
        this.OnKillArmoredUnit();
        this.ResetColorVehicle();
        if (this.OnDeath != null)
        {
            this.OnDeath(this);
        }
    }

    public override void Shoot()
    {
        if (m_corkTimer > 0f)
        {
            return;
        }
        Vector3 vector = this.WarningObject.transform.position - this.Position;
        vector.y = 0f;
        float num = vector.magnitude;
        vector.Normalize();
        this.m_shellPathInfos.PositionStart = this.Position + vector * 2f + new Vector3(0f, 3f, 0f);
        this.m_shellPathInfos.AnchorStart = this.m_shellPathInfos.PositionStart + vector * 5f + new Vector3(0f, 2f, 0f);
        this.m_shellPathInfos.PositionEnd = this.WarningObject.transform.position;
        this.m_shellPathInfos.AnchorEnd = this.m_shellPathInfos.PositionEnd - vector + new Vector3(0f, 8f, 0f);
        for (int i = 2; (float)i < 18f; i++)
        {
            Vector3 bezierPoint3D = VectorLine.GetBezierPoint3D(ref this.m_shellPathInfos.PositionStart, ref this.m_shellPathInfos.AnchorStart, ref this.m_shellPathInfos.PositionEnd, ref this.m_shellPathInfos.AnchorEnd, (float)i / 18f);
            GameObjectExtension.Instantiate("Feedbacks/ShootLine", bezierPoint3D, Quaternion.identity);
        }
        int num2 = (int)num;
        this.ThrowBullet();
    }

    public override void ShowWarning()
    {
        this.WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Shoot");
    }

    private void ThrowBullet()
    {
        Vector3? vector = this.m_lastTargetPosition;
        if (!vector.HasValue)
        {
            return;
        }
        Vector3 vector2 = this.WarningObject.transform.position - this.Position;
        vector2.y = 0f;
        float magnitude = vector2.magnitude;
        vector2.Normalize();
        Vector3 position = this.Position;
        position.y = 1f;
        GameObject gameObject = PoolManager.Spawn(Resources.Load("Soldiers/Shell1") as GameObject);
        gameObject.transform.position = position + new Vector3(0f, 0.1f, 0f);
        gameObject.SetActive(true);
        gameObject.GetComponentInChildren<Renderer>().enabled = true;
        gameObject.GetComponent<Shell>().Target = this.m_lastTargetPosition.Value;
        gameObject.GetComponent<Shell>().Damage = this.TeamInformation.ShootDamage;
        gameObject.GetComponent<Shell>().AreaDamage = this.TeamInformation.ShootAreaDamage;
        float speed = 45f;
        gameObject.GetComponent<Shell>().PathInfos = this.m_shellPathInfos;
        gameObject.GetComponent<Shell>().LifeTime = magnitude / speed;
        gameObject.GetComponent<Shell>().Initialize();
        gameObject.AddComponent<MacroItemInformation>().MacroTileIndex = this.Squad.MacroItemInformations.MacroTileIndex;
        this.Target = null;
        this.ShootTimer = this.TeamInformation.ShootRate;
    }

    public override void FindTarget(List<Squad> squadsInRange)
    {
        if (this.TimeNextTargetCheck > Time.time)
        {
            return;
        }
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
        Vector3 zero = Vector3.zero;
        Vector3 zero2 = Vector3.zero;
        float num = 3.40282347E+38f;
        for (int j = 0; j < this.m_unitsToShoot.Count; j++)
        {
            Unit unit = this.m_unitsToShoot[j];
            if (unit == null)
            {
                continue;
            }
            zero2 = unit.Position - this.Position;
            zero2.y = 0f;
            float sqrMagnitude = zero2.sqrMagnitude;
            if (sqrMagnitude < this.TeamInformation.ShootRange * this.TeamInformation.ShootRange && sqrMagnitude < num)
            {
                num = sqrMagnitude;
                zero = zero2;
                this.Target = unit;
            }
        }
        this.TimeNextTargetCheck = Time.time + 0.1f;
        if (this.Target != null)
        {
            Ray ray = new Ray(this.Position, zero);
            if (Physics.Raycast(ray, Mathf.Sqrt(num), 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                this.Target = null;
                this.TimeNextTargetCheck = Time.time + 0.3f;
            }
        }
    }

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
        float remainingLifePercent = (float)this.Life / (float)this.MTurret.InitialLife;
        this.SetPaintingPercent(remainingLifePercent);
        if (this.GetAnimation<UnitAnimationHit>() == null)
        {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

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
