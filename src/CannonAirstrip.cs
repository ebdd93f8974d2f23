/*
 * Boss cannon that launches a column of BossPlane instances and reports when their attack is over.
 * The first UpdateInternal call spawns the planes and links each one to its predecessor. m_planes
 * then tracks only planes that have not yet left, because each plane removes itself through
 * NotifyDeath. The lead plane routes its target and strike calls back through this class so that
 * every plane receives them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CannonAirstrip : BossCannonMonoBehavior
{
	// Exposed
	public GameObject PlanePrefab;

	public int PlaneCount;

	public Transform SpawnPosition;

	public Transform LaunchPosition;
	public float DelayBetweenPlanes = 0.5f;

	public float LootBossDelay = 0.5f;

	public GameObject Antenna;

	private List<BossPlane> m_planes;
	private bool m_planeCreated;

	public override void PlayUpgradeSound ()
	{
		AudioController.Play ("Fol_Boss_AirStrip_Upgrade");
	}

	public override System.Collections.IEnumerator UpgradeCannon (bool isInGame)
	{
		if(!isInGame)
		{
			AudioController.Play ("Gui_Boss_Menu_Upgrade_AirStrip_OUT");
		}
		float durationIn = 0.4f;


		TweenScale scale = TweenScale.Begin(Antenna, durationIn, new Vector3(1,1,1));
		TweenRotation rotation = TweenRotation.Begin(Antenna, durationIn, Quaternion.Euler(0,0,0));
		yield return new WaitForSeconds(durationIn);
	}
	public override System.Collections.IEnumerator UpgradeCannonReversed ()
	{
		AudioController.Play ("Gui_Boss_Menu_Upgrade_AirStrip_IN");
		float durationIn = 0.4f;
		
		
		TweenScale scale = TweenScale.Begin(Antenna, durationIn, new Vector3(1,1,0));
		TweenRotation rotation = TweenRotation.Begin(Antenna, durationIn, Quaternion.Euler(0,-90,0));
		yield return new WaitForSeconds(durationIn);
	}

	public void NotifyDeath(BossPlane bossPlane)
	{
		m_planes.Remove(bossPlane);
	}

	/// <summary>
	/// Starts at index 1 to skip the lead plane, which sets its own target.
	/// </summary>
	public void SetTargetPoint(Vector3 point)
	{
		for (int i = 1; i < m_planes.Count; i++)
		{
			m_planes[i].SetTargetPoint(point);
		}
	}

	public void IsOverTarget()
	{
		// Iterates backward because each flying plane calls NotifyDeath and removes itself during
		// the loop. Going backward keeps the remaining lower indices valid.
		for (int i = m_planes.Count; i > 0; i--)
		{
			m_planes[i - 1].IsOverTarget();
		}
	}

	private void CreatePlanes()
	{
		AudioController.Play ("Fol_Boss_Gen_Body_Turn_Stop");
		AudioController.Stop ("Fol_Boss_Gen_Body_Turn");
		m_planes = new List<BossPlane>();
		for (int i = 0; i < PlaneCount; i++)
		{
			// Each plane spawns facing the airstrip's yaw only, ignoring its pitch and roll.
			GameObject go = Instantiate(PlanePrefab, SpawnPosition.position,Quaternion.Euler(0,transform.rotation.eulerAngles.y,0)) as GameObject;
			BossPlane plane = go.GetComponent<BossPlane>();
			plane.Initialise(this, LaunchPosition.position);
			m_planes.Add(plane);
			plane.PlaneIndex = i;
			plane.DelayBetweenPlanes = DelayBetweenPlanes;
			plane.LootBossDelay = LootBossDelay;
			plane.CannonType = CannonType;
			if (i > 0)
			{
				// Chains the planes so that each one steers toward the plane spawned just before
				// it.
				plane.FollowTarget = m_planes[i - 1];
			}
		}
	}

	public override bool UpdateInternal()
	{
		if (!m_planeCreated)
		{
			CreatePlanes();
			m_planeCreated = true;
		}

		// Planes that have fled are already removed, so an empty list counts as over. When that
		// happens the state is cleared so the next attack creates a fresh set of planes.
		bool areOver = true;
		foreach (BossPlane plane in m_planes)
		{
			areOver &= plane.isOver();
		}
		if (areOver)
		{
			m_planeCreated = false;
			m_planes.Clear();
		}

		return areOver;
	}

	public override void UpdateIdle()
	{
	}

	public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
	{
	}

	public override Unit ShootTarget
	{
		set
		{

		}
	}

	public override string Name
	{
		get { return "Boss_initiale_7"; }
	}
}
