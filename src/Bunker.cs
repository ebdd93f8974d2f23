/*
 * Runs an immobile enemy bunker that, once the player has made a first move, spawns follower
 * squads whenever the nearest player unit is inside a distance band around it. Create builds a
 * one-unit squad from a prefab and calls InitializePosition, which also fetches the
 * BunkerMonoBehavior that supplies the tuning values; that call must come before the first update.
 * Each update flashes the meshes as life drops and then checks the spawn band. Death removes the
 * unit from its squad and plays a shrink-and-smoke sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bunker.
/// </summary>
internal class Bunker : Unit
{
	/// <summary>
	/// Counts time since the last flash; a new flash starts only after the wait for the current
	/// life band has passed.
	/// </summary>
	private float m_timeBetweenLifeColor = 0;
	/// <summary>
	/// Drives the sine flash; resetting it to zero ends one flash.
	/// </summary>
	private float m_lifeColorTimer = 0;
	private Color m_lifeColor;
	/// <summary>
	/// Starts at zero, so the first update inside the spawn band already drives it negative and
	/// spawns at once.
	/// </summary>
	private float m_timerSpawn = 0;
	/// <summary>
	/// Set on the first active update so the initial history tagging runs only once.
	/// </summary>
	private bool m_initialized;
	private BunkerMonoBehavior m_bunker;
	/// <summary>
	/// Life captured in Initialize, used as the 100% reference for the flash bands.
	/// </summary>
	private float m_initialLife;

	/// <summary>
	/// Create the specified position.
	/// </summary>
	/// <param name='position'>
	/// Position.
	/// </param>
	public static Squad Create(Vector3 position, int itemUpgrade)
	{
		// The prefab is chosen by upgrade level, so each itemUpgrade value needs a matching
		// "Bunker" resource.
		Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Bunker"+itemUpgrade), 100, Vector3.zero, null, 0, true, "", false, false, true, true);
		squad.DisableShoot = true;
		// Positioning also caches m_bunker, which UpdateInternal, UpdateLifeColor and InternalKill
		// dereference.
		squad.FirstUnit.InitializePosition(position);	
		return squad;
	}

	#region implemented abstract members of Unit

	public override float Spacing { get { return 2.0f; } }
	
	public override float Radius { get { return 2.0f; } }

	public override bool HasDestination
	{
		get
		{
			return false;
		}
	}
	
	#endregion
	
	#region Initialization

	public override void Initialize()
	{
		m_initialLife = Life;
		CylinderSize = 5.0f;
	}
	
	#endregion

	#region Updates
	
	public override bool UpdateInternal(bool stopMove)
	{
		// Nothing runs, and no spawn timer advances, until the player has made a first move.
		if (!ClassicGameplay.Instance.FirstMoveDone)
		{
			return false;
		}
		
		UpdateLifeColor();
		UpdateAnimations();
		
		if (!m_initialized)
		{
			m_initialized = true;
			// Tags whichever squad SpawnAction.LastCreatedSquad refers to at this moment with this
			// bunker's macro tile index.
			SpawnedSquadSetHistoryInfos();
		}		

		// Tracks squared XZ distance, so the band limits below are squared too.
		float distanceMinFromPlayer = float.MaxValue;
		List<Squad> playerSquads = SoldiersManager.Instance.GetSquads(0);
		foreach(Squad playerSquad in playerSquads)
		{
			foreach(Unit unit in playerSquad.Units)
			{
				float distance = GenericTool.GetDistanceWithoutYSq(unit.Position, Position);
				if(distance < distanceMinFromPlayer)
				{
					distanceMinFromPlayer = distance;
				}
			}
		}

		// Example: min 30, max 150 and BunkerSpawnDistance 20 widen the upper limit to 150 + 30 =
		// 180, so the squared distance must lie between 900 and 32400.
		if(distanceMinFromPlayer >= m_bunker.SpawnDistanceMin * m_bunker.SpawnDistanceMin
		&& distanceMinFromPlayer <= (m_bunker.SpawnDistanceMax + (m_bunker.SpawnDistanceMax*GlobalsVariables.BunkerSpawnDistance/100f)) * (m_bunker.SpawnDistanceMax + (m_bunker.SpawnDistanceMax*GlobalsVariables.BunkerSpawnDistance/100f)) )
		{
			m_timerSpawn -= Time.deltaTime;
			
			if(m_timerSpawn < 0)
			{
				// The global rate shortens the period. For example, frequency 10 with
				// BunkerSpawnRate 20 gives 10 - 2 = 8 seconds between spawns.
				m_timerSpawn = m_bunker.SpawnFrequency - (m_bunker.SpawnFrequency*GlobalsVariables.BunkerSpawnRate/100f);
				
				SpawnUnits();				
			}				
		}

		return false;
	}

	private void UpdateLifeColor()
	{
		if(IsDead)
		{
			return;
		}
		
		// Example: 30 of 100 life gives 0.3, which falls in the 0.1–0.4 band with a 0.25 s wait.
		// At or below 0.1 the defaults apply: 0.15 s flashes and no wait.
		float lifePourcent = Life/m_initialLife;
		
		float colorModifierTime = 0.15f;
		float waitBeforeAplyColorModifier = 0;
		
		if(lifePourcent > 0.75f)
		{
			return;
		}
		else if(lifePourcent > 0.6f)
		{
			colorModifierTime = 0.25f;
			waitBeforeAplyColorModifier = 1;
		}
		else if(lifePourcent > 0.4f)
		{
			colorModifierTime = 0.25f;
			waitBeforeAplyColorModifier = 0.5f;
		}
		else if(lifePourcent > 0.1f)
		{
			colorModifierTime = 0.15f;
			waitBeforeAplyColorModifier = 0.25f;
		}
		
		m_timeBetweenLifeColor += Time.deltaTime;
		if(m_timeBetweenLifeColor < waitBeforeAplyColorModifier)
		{
			return;
		}
		
		m_lifeColorTimer += Time.deltaTime;
		// At a timer of half the flash time the sine is 1, giving (2 - 1) * 0.5 = 0.5. Then 0.5 %
		// 0.25 + 0.2 gives a grey of 0.2.
		float floatColor = (Mathf.Sin(m_lifeColorTimer*Mathf.PI/colorModifierTime)*2-1)*0.5f;
		floatColor = floatColor%0.25f+0.2f;
		m_lifeColor = new Color(floatColor, floatColor, floatColor, m_bunker.Visual.color.a);
		
		MeshRenderer[] skinnedMeshRendererArray = GameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (var item in skinnedMeshRendererArray) 
		{
			item.material.SetColor("_AddColor", m_lifeColor);
		}

		// Once one flash length has passed, both timers reset and the additive colour goes back to
		// black until the next wait elapses.
		if(m_lifeColorTimer > colorModifierTime)
		{
			m_lifeColorTimer = 0;
			m_timeBetweenLifeColor = 0;
			skinnedMeshRendererArray = GameObject.GetComponentsInChildren<MeshRenderer>();
			foreach (var item in skinnedMeshRendererArray) 
			{
				item.material.SetColor("_AddColor", Color.black);
			}
		}
	}
	
	private void SpawnUnits()
	{
		// Spawns the configured formation at the bunker with the follow-player script, runs it at
		// once, and then tags the new squad.
		SpawnAction aiScript = new SpawnAction(0, GameObject.transform.position, m_bunker.SpawnFormationName, -1,null);
		aiScript.Script = "SquadFollowPlayer";
		aiScript.Update();
		
		SpawnedSquadSetHistoryInfos();
	}
	
	#endregion
	
	#region implemented abstract members of Unit

	public override void Stop()
	{

	}

	public override void InitializePosition(Vector3 position)
	{
		GameObject.transform.position = position;
		Position = position;
		m_bunker = GameObject.GetComponent<BunkerMonoBehavior>();
	}
	
	#endregion
	
	#region implemented abstract members of Unit
	
	protected override void InternalKill()
	{
		m_bunker.UpdatePosition = false;
		OnKillArmoredUnit();
		ResetColorVehicle();
		
		// Bunker is a plain Unit, so the coroutine is hosted on its MonoBehaviour component.
		m_bunker.StartCoroutine(DeadAnimation());
	}
	
	#region Dead animation

	private IEnumerator DeadAnimation()
	{
		AudioController.Play("Fol_Veh_Bunker_Death");

		// The squad's centre of mass is recomputed before the unit is removed from it.
		Squad.ComputeCenterOfMass();
		Squad.Remove(this);

		TweenScale ts = GameObject.GetComponent<TweenScale>();
		ts.enabled = true;

		// The smoke bursts are staggered after the scale tween has run, and the last two appear
		// together.
		yield return new WaitForSeconds(1.35f);
		ShowSmoke(GameObject.transform.Find("Smoke2"));
		yield return new WaitForSeconds(0.12f);
		ShowSmoke(GameObject.transform.Find("Smoke1"));
		yield return new WaitForSeconds(0.12f);
		ShowSmoke(GameObject.transform.Find("Smoke4"));
		ShowSmoke(GameObject.transform.Find("Smoke3"));
	}

	private void ShowSmoke(Transform parent)
	{
		GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/Smoke", Vector3.zero, Quaternion.identity);
		smoke.transform.parent = parent;
		smoke.transform.localPosition = Vector3.zero;
		smoke.transform.localScale = Vector3.one;

		// The zero-duration tween snaps the scale to zero. The two-second tween then grows it
		// along a curve whose default keys are replaced, reaching 0.3 at 10% of the time.
		TweenScale.Begin(smoke, 0, Vector3.zero);
		TweenScale ts1 = TweenScale.Begin(smoke, 2, Vector3.one);
		ts1.animationCurve.RemoveKey(0);
		ts1.animationCurve.RemoveKey(0);
		ts1.animationCurve.AddKey(0, 0);
		ts1.animationCurve.AddKey(0.1f, 0.3f);
		ts1.animationCurve.AddKey(1, 1);
	}

	#endregion

	protected override void InternalHit()
	{
		// Adds a hit animation only when none is active, so rapid hits don't stack.
		if (GetAnimation<UnitAnimationHit>() == null)
		{
			Animations.Add(new UnitAnimationHit("Hit"));
		}
	}
	
	#endregion

	#region implemented abstract members of Unit

	public override void Shoot()
	{

	}
	
	#endregion

	private void SpawnedSquadSetHistoryInfos()
	{
		SpawnAction.LastCreatedSquad.MacroItemInformations = new MacroItemInformationUnit();
		SpawnAction.LastCreatedSquad.MacroItemInformations.MacroTileIndex = Squad.MacroItemInformations.MacroTileIndex;
		SpawnAction.LastCreatedSquad.DontActiveDestroyHistory = true;
	}
}
