/*
 * Runs one bomber plane launched by CannonAirstrip through a LANDED, FLYING and FLEEING state
 * machine driven from Update. While landed it slides from its spawn point to the launch point
 * after a delay set by its PlaneIndex. In flight the lead plane (index 0) homes on squad 0's
 * centre of mass, and every other plane chases the plane before it through FollowTarget. When the
 * lead plane is close enough or has flown long enough, the airstrip tells all planes to drop their
 * shells. Each plane then flees, removes itself from the airstrip's list, and is destroyed after
 * ten seconds.
 */
using UnityEngine;
using System.Collections;

public class BossPlane : MonoBehaviour
{
	// Constants
	private enum PlaneState
	{
		LANDED,
		FLYING,
		FLEEING,
		OUT
	}

	// Exposed
	[Header("Visual")]
	public AnimationCurve FallCurve;
	public GameObject Visual;
	public GameObject Propoller;

	[HideInInspector]
	public int PlaneIndex;
	[HideInInspector]
	public float DelayBetweenPlanes = 0.5f;
	[Header("Gameplay")]
	public float LandedTime = 1f;
	public float FlyingMaxTime = 5f;
	public float FlySpeed = 2f;
	public float TurnLimite = 0.1f;
	public float LootBossDelay = 0.5f;
	public float LaunchDistance = 20;
	public float LockDistance = 30;
	[HideInInspector]
	public BossPlane FollowTarget;
	[HideInInspector]
	public BossMonoBehavior.BossPartCannonType CannonType;
	// Internal
	public MeshRenderer Renderer;

	/// <summary>
	/// Shared clock for every state. It is reset to 0 on takeoff and again when bombs are released,
	/// so FlyingMaxTime, the fall curve and the ten second flee limit each count from those
	/// moments.
	/// </summary>
	private float m_curentTimer = 0f;
	private PlaneState m_state;
	private CannonAirstrip m_airStripe;
	private Vector3 m_lauchePosition;
	private Vector3 m_spawnPosition;
	private Vector3 m_TargetPosition;
	private bool m_isLocked;
	private bool m_skipped = false;
	private GameObject m_bullet;
	private ShellFieldBehavior m_shell;
	/// <summary>
	/// Counts live planes across all instances so the engine loop sound starts only for the first
	/// plane that is initialised.
	/// </summary>
	private static int s_soundCount = 0; 
	private bool m_isFlying;

	/// <summary>
	/// Must run while the plane still sits at its spawn point, because the current position is
	/// stored as the start of the takeoff slide.
	/// </summary>
	public void Initialise(CannonAirstrip airstripe, Vector3 launchPosition)
	{
		m_lauchePosition = launchPosition;
		m_spawnPosition = transform.position;
		m_airStripe = airstripe;
		Renderer.sharedMaterial.SetColor("_TheirColor",GameTools.EnemyColor);

		
		if(s_soundCount ==0)
		{AudioController.Play("Fol_Boss_AirStrip_Plane_Run_Lp");}
		s_soundCount++;
	}

	private void Update()
	{
		Propoller.transform.RotateAround(Propoller.transform.position, new Vector3(0.0f,0.0f,1.0f), Time.deltaTime * 1800.0f);
		if (FollowTarget != null)
		{
			m_TargetPosition = FollowTarget.transform.position;
		}
		m_curentTimer += Time.deltaTime;
		if (m_state == PlaneState.LANDED)
		{
			// Staggers takeoff by index. With DelayBetweenPlanes 0.5 and LandedTime 1, plane 2 has
			// a negative timer for its first second. Lerp clamps that to the spawn point, then the
			// plane slides for one second and takes off after two seconds in total.
			float timer = m_curentTimer - DelayBetweenPlanes * PlaneIndex;
			transform.position = Vector3.Lerp(m_spawnPosition, m_lauchePosition, timer / LandedTime);
			if (timer > LandedTime)
			{
				if(!m_isFlying)
				{
					m_isFlying = true;
					AudioController.Play("Fol_Boss_AirStrip_Plane_TakeOff");
				}
				m_curentTimer = 0f;
				if (PlaneIndex == 0)
				{
					m_TargetPosition = SoldiersManager.Instance.GetSquad(0).CenterOfMass;
					m_airStripe.SetTargetPoint(m_TargetPosition);
				}
				TweenScale plop = TweenScale.Begin(Visual, 0.2f, Vector3.one * 2f);
				plop.animationCurve.AddKey(0.7f, 1.6f);
				plop.animationCurve.AddKey(0.9f, 0.8f);
				plop.delay = 0.1f;

				m_state = PlaneState.FLYING;
				// A plane still landed when the strike was called has m_skipped set, so it leaves
				// straight into FLEEING and drops no bombs.
				if (m_skipped)
				{
					m_state = PlaneState.FLEEING;
					m_airStripe.NotifyDeath(this);
				}

			}
		}
		if (m_state == PlaneState.FLYING)
		{
			UpdateFlying();
		}
		if (m_state == PlaneState.FLEEING)
		{
			Move();
			if (m_curentTimer > 10f)
			{
				Destroy(this.gameObject);
			}
		}
	}

	private void UpdateFlying()
	{
		Vector3 d = Move();

		// Measures from a point 10 units ahead of the nose, flattened to the ground plane, so the
		// trigger distances are checked where the plane is about to be rather than where it is
		// now.
		Vector3 dir = (transform.position + transform.forward * 10 - m_TargetPosition);
		dir.y = 0;
		// Only the lead plane tracks the squad, and it stops once it comes within LockDistance.
		// After that it flies at the last target instead of chasing a moving squad.
		if (PlaneIndex == 0 && !m_isLocked)
		{
			m_TargetPosition = SoldiersManager.Instance.GetSquad(0).CenterOfMass;
			m_airStripe.SetTargetPoint(m_TargetPosition);
			if (dir.magnitude < LockDistance)
			{
				m_isLocked = true;
			}
		}
		// Only the lead plane can start the strike. Follower planes drop their bombs only through
		// the airstrip's broadcast.
		if (m_curentTimer > FlyingMaxTime || dir.magnitude < LaunchDistance)
		{
			if (PlaneIndex == 0)
			{
				m_airStripe.IsOverTarget();
			}
		}
	}

	/// <summary>
	/// Steers toward m_TargetPosition and moves forward, returning the flattened offset to the
	/// target. The heading changes by at most TurnLimite degrees per frame, so the turn rate
	/// depends on frame rate while FlySpeed does not. The visual banks up to 30 degrees in
	/// proportion to how much of that limit was used.
	/// </summary>
	private Vector3 Move()
	{
		Vector3 dir = (m_TargetPosition - transform.position);
		dir.y = 0f;
		Vector3 forward = transform.forward;
		float d = GenericTool.AngleSigned(dir,forward,Vector3.up);
		if (Mathf.Abs(d) > TurnLimite)
		{
			float n = transform.localEulerAngles.y - Mathf.Sign(d) * TurnLimite;
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, n, transform.localEulerAngles.z);
			TweenRotation.Begin(Visual, 0.1f, Quaternion.Euler(-Mathf.Sign(d) * 30.0f, 90, 0));

		}
		else
		{
			float n = transform.localEulerAngles.y - d;
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, n, transform.localEulerAngles.z);
			TweenRotation.Begin(Visual, 0.1f, Quaternion.Euler(-d / TurnLimite * 30, 90, 0));

		}
		transform.position += transform.forward.normalized * FlySpeed * Time.deltaTime;

		return dir;
	}

	public void IsOverTarget()
	{
		if (m_state == PlaneState.LANDED)
		{
			m_skipped = true;
		}
		if (m_state == PlaneState.FLYING)
		{
			// Resetting the timer here lets FallCoroutine measure fall progress from the release
			// moment and starts the ten second flee countdown.
			m_curentTimer = 0f;
			StartCoroutine(ThrowBomb());
			m_state = PlaneState.FLEEING;
			// A point 1000 units ahead keeps the fleeing plane flying straight on.
			m_TargetPosition = this.transform.position + transform.forward * 1000f;
			m_airStripe.NotifyDeath(this);
		}

	}

	public void SetTargetPoint(Vector3 point)
	{
	}

	public IEnumerator ThrowBomb()
	{
		// Staggers drops along the column. With LootBossDelay 0.5, plane 2 releases its load one
		// second after the call.
		yield return new WaitForSeconds(PlaneIndex * LootBossDelay);
		if (CannonType == BossMonoBehavior.BossPartCannonType.UpgradeB)
		{
			Vector3 pos = transform.position;
			GameObject shellGo = GameObjectExtension.Instantiate("Soldiers/HeliShell_Maxi", pos, Quaternion.identity) as GameObject;
			ShellFieldBehavior shell = shellGo.GetComponent<ShellFieldBehavior>();
			shell.enabled = true;
			shell.EmitterMacroIndex = -1;
			shell.Damage = 300;
			shell.DamagingArea = 6f;
			shell.EnableAnimation(false);
			StartCoroutine(FallCoroutine(shell, 0));
		}
		else
		{
			// Drops two shells side by side. (0 - 0.5) * 3 and (1 - 0.5) * 3 place them 1.5 units
			// left and right of the plane.
			for (int shellIndex = 0; shellIndex < 2; shellIndex++)
			{
				Vector3 pos = transform.position;
				GameObject shellGo = GameObjectExtension.Instantiate("Soldiers/HeliShell", pos + transform.right * (shellIndex - 0.5f) * 3, Quaternion.identity) as GameObject;
				ShellFieldBehavior shell = shellGo.GetComponent<ShellFieldBehavior>();
				shell.enabled = true;
				shell.Duration = 5f;
				shell.EmitterMacroIndex = -1;
				shell.Damage = 300;
				shell.DamagingArea = 4f;
				shell.EnableAnimation(false);
				StartCoroutine(FallCoroutine(shell, shellIndex));
			}
		}
		
		yield return new WaitForSeconds(4f * LootBossDelay);
		// After the drop the plane turns away diagonally to the right.
		m_TargetPosition = this.transform.position + (transform.right + transform.forward) * 1000f;
	}

	private IEnumerator FallCoroutine(ShellFieldBehavior shell,int shellIndex)
	{
		float baseheight = shell.transform.position.y;
		float fallSpeed = 2f;
		Vector3 tmpPosition = transform.position + transform.forward * FlySpeed;
		// Fall progress is (timer - PlaneIndex * LootBossDelay) * 2. This matches the delay
		// ThrowBomb waited, so progress starts near 0 and reaches 1 about half a second after
		// release. During the fall the shell is carried forward at FlySpeed and lowered along
		// FallCurve.
		while ((m_curentTimer-(PlaneIndex*LootBossDelay)) * fallSpeed < 1)
		{
			// The shell may be destroyed before it lands, so it is checked each frame before it is
			// moved.
			if(shell == null)
			{
				yield break;
			}
			tmpPosition = shell.transform.position + transform.forward * FlySpeed * Time.deltaTime;
			tmpPosition.y = Mathf.Lerp(baseheight, 0f, FallCurve.Evaluate((m_curentTimer - (PlaneIndex * LootBossDelay)) * fallSpeed));
			shell.transform.position = tmpPosition;
			yield return new WaitForEndOfFrame();
		}
		if(shell == null)
		{
			yield break;
		}
		tmpPosition = shell.transform.position;
		tmpPosition.y = 0f;
		shell.transform.position = tmpPosition;
		shell.ExecuteTrigger();
		// In the UpgradeC variant, a shell that did not go off on impact spawns a walking bomb and
		// is then forced to explode.
		if (!shell.Exploded() && CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC)
		{
			TrySpawnWalkingBomb(shell, shellIndex);
			Shell.ShellExplosion(shell, 0, 0f, 0f, true, "Explosion", true);
		}
	}

	private void TrySpawnWalkingBomb(ShellFieldBehavior shell,int shellindex)
	{
		Squad bombSquad = WalkingBombUnit.Create(shell.transform.position);
		(bombSquad.FirstUnit as WalkingBombUnit).SpawnIndex = PlaneIndex*0+shellindex;
	}

	/// <summary>
	/// True once the plane has dropped its bombs or skipped the strike. The airstrip polls this to
	/// tell when the attack has finished.
	/// </summary>
	public bool isOver()
	{
		return m_state == PlaneState.FLEEING;
	}

	/// <summary>
	/// Balances the counter increment in Initialise.
	/// </summary>
	private void OnDestroy()
	{
		s_soundCount--;
		AudioController.Stop("Fol_Boss_AirStrip_Plane_Run_Lp");
	}
}
