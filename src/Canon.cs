/*
 * A stationary artillery unit that fires along a fixed lane and draws a ground warning showing
 * where its shells land. Create builds a one-unit squad from the Canon prefab of the given upgrade
 * level and stores either a fixed direction or a lane cell to defend. Only then does it call
 * InitializePosition, which reads those fields to find the lane target, turn the model and tween
 * the warning marker out to range. Each UpdateInternal runs animations, picks the nearest unit of
 * squad group 0 and redraws the warning lines while the marker is still moving. Shoot launches a
 * pooled bullet along the flattened lane direction, while hits and death recolour the model and
 * tear down its CanonFeedback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class Canon : Unit
{
    /// <summary>
    /// Warning marker position seen by the last InitWarning; lines are redrawn only when the marker
    /// has moved away from it.
    /// </summary>
    private Vector3 m_oldWarningPos;
    /// <summary>
    /// Life captured at Initialize, used as the denominator of the damage tint ratio in
    /// InternalHit.
    /// </summary>
    private int m_initialLife;

    /// <summary>
    /// Scratch list reused by FindTarget to flatten every unit of the scanned squads.
    /// </summary>
    List<Unit> m_unitsToShoot;
    CanonMonoBehavior m_canon;
    /// <summary>
    /// Fixed firing direction from the first Create overload; when null, the lane direction is
    /// taken from m_targetTransform instead.
    /// </summary>
    Vector3? m_direction;
    CanonFeedback m_canonFeedback;
    Transform m_targetTransform;
    /// <summary>
    /// True until the first Shoot, which clears Target once and then sets this to false.
    /// </summary>
    bool m_test = true;

    /// <summary>
    /// Lane cell set by the second Create overload; -1 means none, and InitializePosition then
    /// skips the target lookup and warning setup.
    /// </summary>
    int m_columnToDefend = -1;
    int m_lineToDefend = -1;

    public Canon()
    {
        m_unitsToShoot = new List<Unit>();
        m_canonFeedback = new CanonFeedback();
		m_oldWarningPos = new Vector3();
    }

    /// <summary>
    /// m_direction is set before InitializePosition because that method reads it; this overload
    /// leaves the lane cell at -1, so the lookup and tween in InitializePosition are skipped.
    /// </summary>
    public static Unit Create(Vector3 position, int itemUpgrade, Vector3? direction = null)
    {
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Canon" + itemUpgrade), 100, Vector3.zero);
        squad.DisableShoot = true;
        (squad.FirstUnit as Canon).m_direction = direction;
        squad.FirstUnit.InitializePosition(position);
        squad.AddAI("CanonAI" + itemUpgrade);
        return squad.FirstUnit;

    }

    public void InitWarning()
    {
        // During the 2-second tween started by InitializePosition the marker moves every frame, so
        // the lines are redrawn each frame until it settles, then this returns early.
        if (m_oldWarningPos == m_canonFeedback.WarningObject.transform.position)
            return;

        float distWarning = ShootParameter + 0.5f;

        Vector3 canonTarget = Vector3.zero;
        // With no fixed direction the lane runs toward m_targetTransform, which must have been set
        // by InitializePosition.
        Vector3 canonDirection = (m_direction == null) ? (m_targetTransform.position - Position) : m_direction.Value;
        if (m_direction != null)
        {
            canonTarget = Position + canonDirection * 10.0f;
        }
        canonDirection.y = 0.0f;
        canonDirection.Normalize();

        Vector3 warningPos = Position + canonDirection * distWarning;
        warningPos.y = 0.0f;

        m_canonFeedback.Position = Position;
        m_canonFeedback.ShootParameter = ShootParameter;

		m_oldWarningPos = m_canonFeedback.WarningObject.transform.position;

        // The lines end 4.2 units short of the marker on the ground plane; a marker 30.5 units out
        // gives a line end 26.3 units from the canon.
        warningPos = m_canonFeedback.WarningObject.transform.position - canonDirection * 4.2f;
        warningPos = new Vector3(warningPos.x, 0.0f, warningPos.z);

        Vector3 pos = new Vector3(Position.x, 0.0f, Position.z);

        m_canonFeedback.Initialize(pos, warningPos);
    }

	/// <summary>
	/// Lane-defending variant: column and line are stored before InitializePosition uses them to
	/// find the TargetCanon object, and the whole squad is returned rather than its unit.
	/// </summary>
	public static Squad Create(Vector3 position, int itemUpgrade, int column, int line)
	{
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Canon" + itemUpgrade), 100, Vector3.zero);
		(squad.FirstUnit as Canon).m_columnToDefend = column;
		(squad.FirstUnit as Canon).m_lineToDefend = line;
		squad.DisableShoot = true;
		squad.FirstUnit.InitializePosition(position);
        squad.AddAI("CanonAI" + itemUpgrade);
		return squad;
	}

    public override float Spacing { get { return 2.0f; } }
    public override float Radius { get { return 2.0f; } }
    public override bool HasDestination { get { return false; } }

    /// <summary>
    /// Captures the starting life for the hit tint and hands the line material to the feedback
    /// before InitWarning first draws, since each line keeps the material it was built with.
    /// </summary>
    public override void Initialize()
    {
        m_initialLife = Life;
        SetMaterialColor();
		m_canonFeedback.LineVectorMaterial = m_canon.CanonVectorLineMaterial;
        CylinderSize = 2.5f;
    }
    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();

        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        FindTarget(squads);

		InitWarning();

        return false;
    }

    public override void Stop()
    {
    }

	/// <summary>
	/// Copies the team settings, then overrides the four shoot values with the prefab's
	/// CanonMonoBehavior fields; it reads m_canon, which is assigned in InitializePosition.
	/// </summary>
	public override void SetTeamInformation (TeamInformation teamInfos)
	{
		m_teamInformation = new TeamInformation(teamInfos);
		m_teamInformation.ShootRange = m_canon.Range;
		m_teamInformation.ShootAreaDamage = m_canon.ShootAreaDamage;
		m_teamInformation.ShootDamage = m_canon.ShootDamage;
		m_teamInformation.ShootRate = m_canon.ShootRate;
	}
    
    public override void InitializePosition(Vector3 position)
    {
        // Later methods read m_canon, so this must run before them.
        m_canon = GameObject.GetComponent<CanonMonoBehavior>();

        GameObject.transform.position = position;
        Position = position;
		
		if (m_columnToDefend != -1)
        {
			if (m_direction == null)
			{
				GameObject targetCanon = GameObject.Find("TargetCanon_" + m_columnToDefend + "_" + m_lineToDefend);
				if (targetCanon == null)
				{
					targetCanon = GameObject.Find("TargetCanon_" + m_columnToDefend);
				}
				if (targetCanon == null)
				{
					Logger.LogError("can't find TargetCanon_" + m_columnToDefend + "_" + m_lineToDefend);
					targetCanon = GameObject.Find("TargetCanon");
				}
				
				m_targetTransform = targetCanon.transform;
				
				GameObject.transform.rotation = Quaternion.LookRotation(m_targetTransform.position - Position, Vector3.up);
			}
			else
			{
				GameObject.transform.rotation = Quaternion.LookRotation(m_direction.Value, Vector3.up);
			}
			
			m_canonFeedback.Position = Position;
			m_canonFeedback.ShootParameter = ShootParameter;
			// Spawns the warning marker at the canon itself; it is tweened out below.
			m_canonFeedback.InitializePosition(Position);

			Vector3 canonDirection = m_targetTransform.position - Position;
			canonDirection.y = 0.0f;
			canonDirection.Normalize();

			// The marker settles Range + 0.5 along the flattened lane, lifted 0.005 above the
			// ground, over 2 seconds; the default Range of 30 puts it 30.5 units out.
			float distWarning = m_canon.Range + 0.5f;

			Vector3 warningPos = Position + canonDirection * distWarning;
			warningPos.y = 0.0f;
			TweenPosition.Begin(m_canonFeedback.WarningObject, 2.0f, warningPos + new Vector3(0.0f, 0.005f, 0.0f));
		}
    }

    /// <summary>
    /// Returns the ground-plane perpendicular distance from a point to the lane through the target,
    /// or float.MaxValue when the point is farther than Range from the canon or from the settled
    /// marker spot, or the canon is dead.
    /// </summary>
    public float GetDistanceToLine(Vector3 pointPosition)
    {
        Vector3 canonDirection = m_targetTransform.position - Position;
        canonDirection.y = 0.0f;

        // (a, c) is the lane direction turned 90 degrees in XZ, so its dot product with the
        // point's offset from the target, divided by its length, is the distance; lane (0,0,10),
        // target (0,0,10), point (3,0,5) gives |10·3|/10 = 3.
        float a = canonDirection.z;
        float c = -canonDirection.x;

        float distance = Mathf.Abs(a * (pointPosition.x - m_targetTransform.position.x) + c * (pointPosition.z - m_targetTransform.position.z));
        float normalize = Mathf.Sqrt(a * a + c * c);

        canonDirection.Normalize();

        float distWarning = m_canon.Range + 0.5f;

        Vector3 warningPos = Position + canonDirection * distWarning;

        if ((pointPosition - warningPos).magnitude > m_canon.Range
            || (pointPosition - Position).magnitude > m_canon.Range
            || IsDead)
        {
            return float.MaxValue;
        }

        float d = distance / normalize;
        return d;
    }

    protected override void InternalKill()
    {
        // The squad's center of mass is recomputed before the unit is removed from it.
        this.Squad.ComputeCenterOfMass();
        this.Squad.Remove(this);

		m_canonFeedback.InternalKill();

        // The sound name embeds the upgrade level, e.g. Fol_Veh_Canon01_Death for level 1.
        AudioController.Play("Fol_Veh_Canon0" + m_canon.UpgradeLevel + "_Death");

        // Levels other than 1 to 3 play no death animation; only level 3 raises the smoke, by 1
        // unit.
        float offsetY = 0.0f;
        if (m_canon.UpgradeLevel == 1)
        {
            GameObject.GetComponentInChildren<Animation>().Play("TW_ArtillerySmallA@Death_01");
        } else if (m_canon.UpgradeLevel == 2)
        {
            GameObject.GetComponentInChildren<Animation>().Play("TW_ArtilleryMediumA@Death_01");
        } else if (m_canon.UpgradeLevel == 3)
        {
            GameObject.GetComponentInChildren<Animation>().Play("TW_ArtilleryBigA@Death_01");
            offsetY = 1.0f;
        }
        // Canon is not a MonoBehaviour, so the coroutine runs on its prefab component.
        m_canon.StartCoroutine(CreateSmoke(offsetY));

        OnKillArmoredUnit();
        
        ResetColorVehicle();
    }

    private IEnumerator CreateSmoke(float offsetY)
    {
        // Smoke appears 0.1 s after death, offset by (1, offsetY, 1) from the model.
        yield return new WaitForSeconds(0.1f);
        var smoke = GameObjectExtension.Instantiate("Feedbacks/Smoke", m_canon.transform.position + new Vector3(1,offsetY,1), Quaternion.identity);
    }

    /// <summary>
    /// Pushes the player and enemy colours into the _MyColor and _TheirColor shader properties of
    /// each part; Canon2 and Canon3 are optional and skipped when null.
    /// </summary>
    protected void SetMaterialColor()
    {
		m_canon.Visual.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
		m_canon.Visual.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        m_canon.Top.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
		m_canon.Top.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        m_canon.Canon.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
		m_canon.Canon.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);

        if (m_canon.Canon2 != null)
        {
			m_canon.Canon2.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
			m_canon.Canon2.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        }

        if (m_canon.Canon3 != null)
        {
			m_canon.Canon3.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
			m_canon.Canon3.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        }
    }

    /// <summary>
    /// Same parts as SetMaterialColor, but the enemy colour's alpha is the remaining life fraction,
    /// so the tint follows the damage taken.
    /// </summary>
    protected void SetPaintingPercent(float remainingLifePercent)
    {
		var colorFriend = GameTools.PlayerColor;
		var colorEnemy = GameTools.EnemyColor;
        colorEnemy.a = remainingLifePercent;

		m_canon.Visual.renderer.material.SetColor("_MyColor", colorFriend);
		m_canon.Visual.renderer.material.SetColor("_TheirColor", colorEnemy);
		
		m_canon.Top.renderer.material.SetColor("_MyColor", colorFriend);
		m_canon.Top.renderer.material.SetColor("_TheirColor", colorEnemy);
		
		m_canon.Canon.renderer.material.SetColor("_MyColor", colorFriend);
		m_canon.Canon.renderer.material.SetColor("_TheirColor", colorEnemy);
		
		if (m_canon.Canon2 != null)
		{
			m_canon.Canon2.renderer.material.SetColor("_MyColor", colorFriend);
			m_canon.Canon2.renderer.material.SetColor("_TheirColor", colorEnemy);
		}
		
		if (m_canon.Canon3 != null)
		{
			m_canon.Canon3.renderer.material.SetColor("_MyColor", colorFriend);
			m_canon.Canon3.renderer.material.SetColor("_TheirColor", colorEnemy);
		}        
    }
    
    protected override void InternalHit()
    {
		// For example 300 life left of 600 gives 0.5.
		var remainingLifePercent = (float)this.Life/(float)m_initialLife;

        SetPaintingPercent(remainingLifePercent);

        // A hit animation is added only when none is already running, so repeated hits don't stack
        // it.
        if (GetAnimation<UnitAnimationHit>() == null)
        {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

    /// <summary>
    /// Aims at the target transform when no fixed direction is set, otherwise reports its own
    /// position.
    /// </summary>
    public Vector3 GetDestination()
    {
        if (m_direction == null)
        {
            return m_targetTransform.position;
        }
        else
        {
            return Position;
        }
    }

    public override void Shoot()
    {
        if (m_test)
		{
			Target = null;
			m_test = false;
		}

		float distShoot = ShootParameter;
		// Random.Range with equal integer bounds yields 30, so the shell flies 30 units per second
		// and lives ShootParameter / 30 seconds, e.g. 1 s for 30.
		float speed = UnityEngine.Random.Range(30, 30);
		float time = distShoot / speed;
        
		Vector3 canonTarget = Vector3.zero;
		Vector3 canonDirection = (m_direction == null) ? (m_targetTransform.position - Position) : m_direction.Value;
		if (m_direction != null)
		{
			// The bullet's Target stays at the origin unless a fixed direction was given; then it
			// is 10 times that unnormalized direction ahead.
			canonTarget = Position + canonDirection * 10.0f;
		}
        canonDirection.y = 0.0f;
        canonDirection.Normalize();

		Vector3 canonPos = Position;
		Vector3 bulletPos = canonPos + canonDirection * 2.0f;

		Vector3 outsideRangePos1 = bulletPos + canonDirection * 3;

		Vector3 targetPos = canonPos + canonDirection * distShoot;
		Vector3 dirWarning = canonPos + canonDirection * (distShoot - 2.0f);

        targetPos.y = 0.0f;

		// The bullet spawns half a unit above the canon.
		canonPos += new Vector3(0.0f, 0.5f, 0.0f);
        var bullet = PoolManager.Spawn(Resources.Load("Soldiers/CanonBullet") as GameObject);
        bullet.transform.position = canonPos;
        bullet.SetActive(true);

        // The ball uses the two colours swapped relative to the canon body.
        GameObject canonBullet = bullet.transform.FindChild("TW_CannonBallA").gameObject;
		canonBullet.renderer.material.SetColor("_MyColor", GameTools.EnemyColor);
		canonBullet.renderer.material.SetColor("_TheirColor", GameTools.PlayerColor);

        MeshRenderer[] allRenderers = bullet.GetComponentsInChildren<MeshRenderer>();

        // Re-enables every mesh renderer of the pooled instance.
        foreach (MeshRenderer item in allRenderers)
        {
            item.enabled = true;
        }

		// All bullet fields are set before Initialize is called last; velocity follows the
		// flattened, normalized lane direction.
		bullet.GetComponent<CanonBullet>().Target = canonTarget;
		bullet.GetComponent<CanonBullet>().WarningObject = m_canonFeedback.WarningObject;
		bullet.GetComponent<CanonBullet>().Damage = this.TeamInformation.ShootDamage;
		bullet.GetComponent<CanonBullet>().AreaDamageSqr = this.TeamInformation.ShootAreaDamage;
		bullet.GetComponent<CanonBullet>().Velocity = speed * canonDirection;
		bullet.GetComponent<CanonBullet>().LifeTime = time;
		bullet.GetComponent<CanonBullet>().ExplosionOffset = new Vector3(-0.5f, 0.0f, -0.45f);
		bullet.GetComponent<CanonBullet>().Initialize();
		// Tags the bullet with the squad's macro tile index.
		bullet.AddComponent<MacroItemInformation>().MacroTileIndex = this.Squad.MacroItemInformations.MacroTileIndex;
    }
    
    // List of squads to check for targets

    public override void FindTarget(List<Squad> squadsInRange)
    {
        // A new search runs at most every 0.1 s; the timer is set at the end of a full search.
        if (TimeNextTargetCheck > Time.time)
		return;
        
        // Keep the current target while it is still in range
        if (Target != null)
        {
			// A leader or live unit is kept while within ShootRange on the ground plane; this
			// early return does not advance the timer, so the check repeats every call while the
			// target holds.
			if (Target.IsLeader || !Target.IsDead)
			{
				Vector3 toTargetPosition = Target.Position - Position;
				toTargetPosition.y = 0.0f;
                
				if (toTargetPosition.sqrMagnitude < TeamInformation.ShootRange * TeamInformation.ShootRange)
					return;
			}
        }
        m_unitsToShoot.Clear();
        for (int squadIndex = 0; squadIndex < squadsInRange.Count; ++squadIndex)
            m_unitsToShoot.AddRange(squadsInRange[squadIndex].Units);

        // Find new Target
        Target = null;
        Vector3 toTarget = Vector3.zero;
        Vector3 closestTargetDir = Vector3.zero;
        float closestSqrLength = float.MaxValue;
        for (int unitIndex = 0; unitIndex < m_unitsToShoot.Count; ++unitIndex)
        {
			Unit currentUnit = m_unitsToShoot[unitIndex];

			if (currentUnit == null)
				continue;

            toTarget = currentUnit.Position - Position;
            toTarget.y = 0.0f;

            float sqrLength = toTarget.sqrMagnitude;
			// New targets may be up to 1.5 × ShootRange away, beyond the keep radius; with
			// ShootRange 30 a unit at 40 is picked, fails the keep test, and is chosen again by a
			// full search each check.
			if (sqrLength < TeamInformation.ShootRange * 1.5f * (TeamInformation.ShootRange * 1.5f)
				&& sqrLength < closestSqrLength)
			{
				closestSqrLength = sqrLength;
				closestTargetDir = toTarget;
				Target = m_unitsToShoot[unitIndex];
			}
        }

        TimeNextTargetCheck = Time.time + 0.1f;
    }
}
