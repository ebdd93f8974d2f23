/*
 * Singleton that holds power-up configuration and drives activation. Awake registers the instance
 * and effect delegates, removes deactivated entries, builds AvailablePowerUps from
 * GlobalsVariables.PowerUpsLevel and fills a PowerUpsTree with one node per available type.
 * PowerUpConsumption replaces any running consumption object and starts StartNewPowerUp, which
 * spawns a PowerUpConsumption object and switches to power-up music for long ShootFrequency or
 * Invincibility effects. The Actions region holds effect functions that change a squad's
 * TeamInformation. Instance is cleared on destroy, so callers must run while this object exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PowerUpsManager : MonoBehaviour
{
	[Serializable]
	public class PowerUpsAnimationsInfos
	{
		public AnimationTypes Name;
		public UnitAnimation Class;
		public Color Color;
		public float Durability;
		public float TimeToWait;
		public float Value;
	}	

	[Serializable]
	public class AnimationsInfos
	{
		public string Name;
		public List<PowerUpsAnimationsInfos> Infos;
	}

	/// <summary>
	/// One Inspector entry per power-up. Awake removes entries marked Deactivate and sets
	/// CurrentPowerUpLevel to the global level minus one.
	/// </summary>
	[Serializable]
	public class PowerUpsInfos
	{
		public string Name;
		public bool Deactivate;
		public PowerUpsType PowerUpType;
		public bool CumulativeEffects;
		public float Value;
		public float Durability;
		public TechTreeNode Node;
		public int NodeNumberWithEffects;
		public int CurrentPowerUpLevel;
		public AnimationsInfos[] AnimationsInfos;
		public string SpriteName;
	}

	[Serializable]
	public class TankInvokationInformations
	{
		public float Delay = 0.05f;
		public float Radius = 10;
		public int Damages = 2000;
	}

	[HideInInspector]
	public bool DroppedPowerUp = false;
	[Range(0, 100)]
	public int DropChance = 20;
	public List<PowerUpsInfos> PowerUps;
	public PowerUpsInfos CurrentPowerInfo;
	public GameObject ConsumptionReference;
	[HideInInspector]
	public PowerUpsType PowerUpActual = PowerUpsType.None;
	public GameObject Container;
	public GameObject IconContainer;
	public UILabel Label;

	public static PowerUpsManager Instance = null;

	/// <summary>
	/// Counts overlapping music-triggering power-ups. Music starts only when the count rises from 0
	/// to 1, and the end sound plays only when it drops back below 1.
	/// </summary>
	public static int PlayingPowerUpMusic = 0;

	
	[HideInInspector]
	public List<PowerUpsType> AvailablePowerUps = new List<PowerUpsType>();
	/// <summary>
	/// Awake adds types 1 to 3 in order, whatever their level.
	/// </summary>
	public List<PowerUpsType> PowerUpsInfosList = new List<PowerUpsType>();
	[HideInInspector]
	public PowerUpsTree PowerUpsTreeRef = new PowerUpsTree();
	[HideInInspector]
	public float FlashValue;

	private float m_actualPowerUpTime;
	public Dictionary<PowerUpsType, Delegate> PowerUpsDico
	{
		get
		{
			return m_powerUpsDictionary;
		}
	}

	public float ActualPowerUpTime
	{
		get
		{
			return m_actualPowerUpTime;
		}
		
		set 
		{
			m_actualPowerUpTime = value;
		}
	}
	
	/// <summary>
	/// Consumption object of the current non-Logistic power-up; it is killed when a new one starts
	/// and destroyed by Init.
	/// </summary>
	GameObject m_couroutine;
	public float PowerUpsAddDuration;
	public SpritePartCurve BumpCurve;
	public SpritePartCurve BumpCurveDesc;
	public SpritePartCurve BumpSameSize;
	public SpritePartCurve FallingCartridgeCurve;
	public SpritePartCurve FallingCartridgeRotationCurve;
	public SpritePartCurve PowerUpSpeedCurve;
	
	public GameObject TankInvokationReference;
	public TankInvokationInformations TankInvokationInformationsRef = null;
	
	public PowerUpsType PowerUp
	{
		get
		{
			return m_powerUp;
		}
	}

	public float Durability
	{
		get
		{
			return m_durability;
		}
	}
	
	public enum AnimationTypes
	{
		Bump = 0,
		Flash = 1,
		Halo = 2,
		Resize = 3,
		BumpXY = 4,
		MuzzleFlash = 5,
	};

	public enum PowerUpsType
	{
		None = 0,
		ShootFrequency = 1,
		Invincibility = 2,
		Logistic = 3,
		Count = 4,
	};

	/// <summary>
	/// Effect functions keyed by type, each taking a squad and the type and returning a float;
	/// Awake registers ShootFrequency and Logistic.
	/// </summary>
	Dictionary<PowerUpsType, Delegate> m_powerUpsDictionary = new Dictionary<PowerUpsType, Delegate>();
	
	void OnDestroy()
	{
		PowerUpsManager.Instance = null;
	}

	// Use this for initialization
	void Awake()
	{
		// Set first because the loops below read Instance.PowerUps.
		Instance = this;
		
		m_powerUpsDictionary[PowerUpsType.ShootFrequency]	= new System.Func<Squad, PowerUpsType, float>(ShootFrequencyFunction);
		m_powerUpsDictionary[PowerUpsType.Logistic] 		= new System.Func<Squad, PowerUpsType, float>(InvokeTank);
		
		LockLogistic = false;

		// The Invincibility level comes from its own global and is copied into slot 2, its enum
		// value.
		GlobalsVariables.PowerUpsLevel[2] = GlobalsVariables.Invincibility;
		
		IndependantAnimations = new List<UnitAnimation>();
		
		// Removing shifts the list, so i steps back to recheck the entry that moved into slot i.
		for(int i = 0; i < PowerUps.Count; i++)
		{
			if(PowerUps[i].Deactivate)
			{
				// A deactivated type is forced to level 0, so the loop below leaves it out of
				// AvailablePowerUps.
				GlobalsVariables.PowerUpsLevel[(int)PowerUps[i].PowerUpType] = 0;
				PowerUps.Remove(PowerUps[i]);
				--i;
			}

		}

		// Types 1 to 3 cover every value between None and Count.
		for(int i = 1; i < 4; ++i)
		{
			PowerUpsInfosList.Add((PowerUpsType)i);
			if(GlobalsVariables.PowerUpsLevel[i] > 0)
			{
				AvailablePowerUps.Add((PowerUpsType)i);
			}
		}
		
		int x = 0;
		int y = 0;
		// Each matching entry becomes its own tree node holding x, the running node count; y
		// counts types but AddPowerUp does not keep it. For example, available ShootFrequency and
		// Logistic give nodes holding 0 and 1.
		foreach(PowerUpsType powerType in AvailablePowerUps)
		{
			foreach(PowerUpsInfos info in Instance.PowerUps)
			{
				if(info.PowerUpType == powerType)
				{
					if(info.CumulativeEffects)
					{
						info.CurrentPowerUpLevel = GlobalsVariables.PowerUpsLevel[(int)info.PowerUpType] - 1;
						PowerUpsTreeRef.AddPowerUp(info.PowerUpType, x, y);
						++x;
					}
					else
					{
						PowerUpsTreeRef.AddPowerUp(info.PowerUpType, x, y);
						++x;
						info.CurrentPowerUpLevel = GlobalsVariables.PowerUpsLevel[(int)info.PowerUpType] - 1;
					}
				}
			}
			
			++y;
		}
		
		// Every node holds one entry, so each node's cursor ends up at 0.
		PowerUpsTreeRef.RandomizeOrder();
	}
	
	public void Init()
	{
		foreach(Squad squad in SoldiersManager.Instance.GetSquads(0))
		{
			squad.PowerUpConsumed = false;
		}
		
		Destroy(m_couroutine);
	}
	
	/// <summary>
	/// Linear search that falls back to CurrentPowerInfo when no entry has the type, for example
	/// after Deactivate removed it.
	/// </summary>
	public PowerUpsInfos GetPowerUpInfos(PowerUpsType powerType)
	{
		foreach(PowerUpsInfos info in Instance.PowerUps)
		{
			if(info.PowerUpType == powerType)
			{
				return info;
			}
		}
		return CurrentPowerInfo;
	}
	
	public static PowerUpsInfos GetStaticPowerUpInfos(int index)
	{
		return Instance.PowerUps[index];
	}
	
	/// <summary>
	/// Does nothing once the game has ended. Unless type is Logistic, a running consumption object
	/// is killed and the new power-up starts after 0.1 seconds; otherwise it starts at once.
	/// </summary>
	public void PowerUpConsumption(PowerUpsType powerupType, float durability, PowerUpsType type, bool IsRealPowerUp)
	{
		if(ClassicGameplay.Instance.GameEnded)
		{
			return;
		}

		var time = 0f;
		if(m_couroutine != null && type != PowerUpsType.Logistic)
		{
			m_couroutine.GetComponent<PowerUpConsumption>().KillConsumption();
			time = 0.1f;
			StartCoroutine(StartNewPowerUp(powerupType, durability, time, IsRealPowerUp));
		}
		else
		{
			StartCoroutine(StartNewPowerUp(powerupType, durability, time, IsRealPowerUp));
		}
	}

	public void PowerUpConsumption(PowerUpsType powerupType, float durability, bool IsRealPowerUp)
	{
		PowerUpConsumption(powerupType, durability, CurrentPowerInfo.PowerUpType, IsRealPowerUp);
	}

	IEnumerator StartNewPowerUp(PowerUpsType powerupType, float durability, float waitTime, bool IsRealPowerUp)
	{
		if (waitTime > 0f)
		{
			yield return new WaitForSeconds(waitTime);
		}

		// The tracked type and durability are updated for every power-up, Logistic included.
		m_powerUp = powerupType;
		m_durability = durability;
		float startTime = Time.time;
		GameObject powerUpConsumption = Instantiate(ConsumptionReference, Vector3.zero, Quaternion.identity) as GameObject;
		powerUpConsumption.name = "PowerUpConsumption";
		// Logistic consumptions are not tracked, so a later power-up never kills them and Init
		// does not destroy them.
		if (powerupType != PowerUpsType.Logistic)
			m_couroutine = powerUpConsumption;

		powerUpConsumption.GetComponent<PowerUpConsumption>().IsRealPowerUp = IsRealPowerUp;
		// Only ShootFrequency or Invincibility lasting over 3 seconds gets music; any other
		// power-up stops here with the counter untouched.
		if (durability > 3f && (powerupType == PowerUpsType.ShootFrequency || powerupType == PowerUpsType.Invincibility))
		{
			PlayingPowerUpMusic++;
			if (PlayingPowerUpMusic < 2)
			{
				MusicsManager.Instance.PauseCurrentMusic();
				AudioController.PlayMusic("Mus_PowerUp");
			}
		}
		else
		{
			yield break;
		}
		if (Time.time - startTime > durability - 2f)
		{
			PlayingPowerUpMusic--;
			yield break;
		}
		// Polls every 0.1 seconds until 2 seconds before the end; for example, durability 10
		// releases the counter after about 8 seconds.
		while (Time.time - startTime < durability - 2f)
			yield return new WaitForSeconds(0.1f);
		PlayingPowerUpMusic--;
		// The end sound plays only when no other music-triggering power-up is still counted.
		if (PlayingPowerUpMusic < 1 && !ClassicGameplay.Instance.GameEnded)
			AudioController.Play("Misc_Special_PowerUp_End");
	}
	
	public static bool LockLogistic;
	
	public void AddAnimations(Squad squad)
	{
		// Uses Unity's object truth test, so a destroyed consumption object counts as absent.
		if(m_couroutine)
			m_couroutine.GetComponent<PowerUpConsumption>().AddAnimations(squad);
	}
	
	#region Actions
	public float ResistanceFunction(Squad squad, PowerUpsType powerUpType)
	{
		// Base protection is read from the first squad of GetSquads(0), not from squad. With
		// integer math, base 50 and Value 20 give 50 + 50*20/100 = 60; the cast drops any fraction
		// of Value.
		int resistance = SoldiersManager.Instance.GetSquads(0)[0].TeamInformation.ShootProtection;
		squad.TeamInformation.ShootProtection = resistance + resistance * (int)Instance.GetPowerUpInfos(powerUpType).Value/100;
		return squad.TeamInformation.ShootProtection;
	}
	
	public float ShootFrequencyFunction(Squad squad, PowerUpsType powerUpType)
	{
		float rate = squad.TeamInformation.ShootRate;
		// Value acts as a divisor on the squad's current rate, so Value 2 turns 1.0 into 0.5, and
		// a second call gives 0.25.
		squad.TeamInformation.ShootRate = rate / Instance.GetPowerUpInfos(powerUpType).Value;
		return 0;
	}
	
	/// <summary>
	/// Ignores its arguments, spawns the tank animation under the AnchorCenter object with the
	/// prefab's scale, and returns 0 to fit the Func signature.
	/// </summary>
	public float InvokeTank(Squad squad, PowerUpsType powerUpType)
	{
		GameObject reference = Instance.TankInvokationReference;
		GameObject invoke = Instantiate(reference, Vector3.zero, Quaternion.identity) as GameObject;
		invoke.transform.parent = GameObject.Find("AnchorCenter").transform;
		invoke.transform.position = Vector3.zero;
		invoke.transform.localPosition = Vector3.zero;
		invoke.transform.localScale = reference.transform.localScale;
		invoke.SetActive(true);
		invoke.GetComponent<LaunchTankInvocationAnimation>().LaunchAnimation();
		AudioController.PlayFutur("Misc_Special_Anim_Tanks", 0f);
		return 0;
	}
	
	public void InvokeColorWarEnemyTank()
	{
		GameObject reference = Instance.TankInvokationReference;
		GameObject invoke = Instantiate(reference, Vector3.zero, Quaternion.identity) as GameObject;
		// Same spawn as InvokeTank, except the player animation script is disabled and an added
		// EnemyTankInvocation component drives the animation instead.
		invoke.GetComponent<LaunchTankInvocationAnimation>().enabled = false;
		invoke.transform.parent = GameObject.Find("AnchorCenter").transform;
		invoke.transform.position = Vector3.zero;
		invoke.transform.localPosition = Vector3.zero;
		invoke.transform.localScale = reference.transform.localScale;
		invoke.SetActive(true);
		invoke.AddComponent<EnemyTankInvocation>().LaunchAnimation();
		AudioController.PlayFutur("Misc_Special_Anim_Tanks", 0f);
	}
	
	public float SpeedFunction(Squad squad, PowerUpsType powerUp)
	{
		float speed = squad.TeamInformation.SoldierSpeed;
		// Percentage boost on current speed: speed 4 with Value 25 gives 4 + 4*25/100 = 5, and
		// repeated calls compound.
		squad.TeamInformation.SoldierSpeed = speed + speed * Instance.GetPowerUpInfos(powerUp).Value/100;
		return 0f;
	}

	#endregion
	
	[HideInInspector]
	public List<UnitAnimation> IndependantAnimations;
	private float m_durability;
	private PowerUpsType m_powerUp;
	public AnimationCurve SkyFallingCurve;
	public AnimationCurve WarningDisplayCurve;
	public Material Laser;

    /// <summary>
    /// Cyclic list of indices with a cursor; SwitchToNextPowerUp wraps back to 0 past the end.
    /// </summary>
    [HideInInspector]
    public class PowerUpsNode
    {
        public int CurrentIndex;
        public PowerUpsType Type;
        public List<int> PowerUps;

        public PowerUpsNode()
        {
            CurrentIndex = 0;
            PowerUps = new List<int>();
            Type = PowerUpsType.None;
        }

        public void SwitchToNextPowerUp()
        {
            ++CurrentIndex;
            if (CurrentIndex >= PowerUps.Count)
            {
                CurrentIndex = 0;
            }
        }
    }

    [HideInInspector]
    public class PowerUpsTree
    {
		public List<PowerUpsNode> Nodes;
        public int CurrentIndex;
        public PowerUpsTree()
        {
            CurrentIndex = 0;
            Nodes = new List<PowerUpsNode>();
        }

        /// <summary>
        /// Total entries across all nodes; with one entry per node, this equals the node count.
        /// </summary>
        public int GetNbNodes()
        {
            int nb = 0;
            foreach(PowerUpsNode node in Nodes)
            {
                nb += node.PowerUps.Count;
            }
            return nb;
        }

        public void RandomizeOrder()
        {
            foreach (PowerUpsNode node in Nodes)
            {
                // The integer Range excludes its maximum, so the cursor is picked from 0 to
                // Count-2; with one entry it is 0.
                node.CurrentIndex = UnityEngine.Random.Range(0, node.PowerUps.Count - 1);                
            }            
        }

        /// <summary>
        /// Creates a new node on every call, holding only index; powerUpIndex is not kept.
        /// </summary>
        public void AddPowerUp(PowerUpsType type, int index, int powerUpIndex)
        {
            PowerUpsNode node = new PowerUpsNode();
            node.Type = type;
            node.PowerUps.Add(index);
            Nodes.Add(node);
        }

        /// <summary>
        /// Advances the current node's own cursor, then moves to the next node and wraps to 0. Does
        /// nothing while CurrentIndex is out of range, including on an empty tree.
        /// </summary>
        public void SwitchToNextPowerUp()
        {
            if (Nodes.Count <= CurrentIndex)
            {
                return;
            }

            Nodes[CurrentIndex].SwitchToNextPowerUp();
            ++CurrentIndex;
            if(CurrentIndex >= Nodes.Count)
            {
                CurrentIndex = 0;
            }
        }

        public int GetCurrentPowerUpPosition()
        {
            return Nodes[CurrentIndex].CurrentIndex;
        }

        /// <summary>
        /// Reads AvailablePowerUps by the tree cursor, which matches node order only when each
        /// available type got one node; returns 0 (None) when the cursor is out of range.
        /// </summary>
        public int GetCurrentPowerUp()
        {
            if (PowerUpsManager.Instance.AvailablePowerUps.Count <= CurrentIndex)
            {
                return 0;
            }

            return (int)PowerUpsManager.Instance.AvailablePowerUps[CurrentIndex];
        }

        /// <summary>
        /// An out-of-range cursor, such as on an empty tree, falls back to ShootFrequency.
        /// </summary>
        public PowerUpsType GetCurrentPowerUpType()
        {
            if(Nodes.Count <= CurrentIndex)
            {
                return PowerUpsType.ShootFrequency;
            }

            return Nodes[CurrentIndex].Type;
        }
    }
}
