/*
 * Runs chains of tesla-coil traps. Each coil registers by Index in a static TeslaGroup for its
 * parent transform. The first Start after ResetPositions splits every group into TeslaUnderGroups
 * of consecutive indexes, linking each coil to the next through NextPoint and the last back to the
 * first. The first member of each under-group drives its Update, which steps a rotating index: the
 * current coil fires bolts at its NextPoint while its neighbours start or stop idle sparks. A
 * widened viewport test gates the effects and a shared looping sound. Destroying a coil relinks or
 * dissolves its under-group.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Beldevan.Visual;
using Assets.Code.Gameplay.SpritesManagement;
using Assets.Code.ToolBox.Loggers;
using Assets.Beldevan.Platform;
using Assets.Beldevan.Platform.Context;
using Assets.Code.ToolBox.Loggers.Networks;


public class TeslaFieldBehavior : MonoBehaviour, ITrapDestroyabe
{
		[HeaderAttribute("Object References")]
		public Transform HighPoint = null;
		public float EndTripDelay;
		[HeaderAttribute("Gameplay Design")]
		public float DamageRadius = 2.5f;
		/// <summary>
		/// Bolt and shadow travel speed handed to ShootManager; it also divides the bolt length to
		/// give ThunderLifeTime.
		/// </summary>
		public const float Speed = 40f;
		/// <summary>
		/// Seconds between rotation steps of the under-group, multiplied by
		/// GlobalsVariables.TeslaSpeed; only the first member's value is read.
		/// </summary>
		public float DelayChangingPlot = 3.0f;
		/// <summary>
		/// Extra length added past the target's high point, so bolts overshoot it by this amount.
		/// </summary>
		public float ComingOffset = 0.67f;
		/// <summary>
		/// Added to the ThunderPerMeter value before it is scaled by LaunchingDuration to count the
		/// bolts of one run.
		/// </summary>
		public int ThunderNumberOffset = 20;
		public int ThunderNumberFeedback = 5;
		/// <summary>
		/// Lower and upper bounds of the random wait between idle sparks in FeedBack.
		/// </summary>
		public float DelayBetweenThunderFB = 0.1f;
		public float DelayBetweenThunderFBMax = 0.25f;
		public const float DelayBetweenFeedbacks = 0.2f;
		/// <summary>
		/// Base interval between visibility checks in Update; also the pause between the burst
		/// animation and destruction.
		/// </summary>
		private const float UpdateDelay = 0.1f;
		public const float LaunchingDuration = 1.4f;
		private TeslaFieldBehavior m_nextPoint;
	
		public TeslaFieldBehavior NextPoint
		{
				get
				{
						return m_nextPoint;
				}
				set
				{

						// Rebuilt first so that Distance below already refers to the new target.
						m_thunder = new ThunderInfos(this , value);
						m_nextPoint = value;
						// Only an extremity can be last, and value.Distance is read only then;
						// ComputeFirstChildren sets IsExtremity before linking, while during
						// FindUnderGroup it is still false. Example: a span of 12 back to First
						// against First's own span of 6 gives 12 > 9, so IsLast is true.
						IsLast = IsExtremity && Distance > value.Distance * 1.5f;
				}
		}
		/// <summary>
		/// Explosion spawn point in DestroyPlot and the point returned by GetTargetPoint.
		/// </summary>
		public Transform BurstRoot;
		[HeaderAttribute("Animation Design")]

		public float StartingOffset;
		/// <summary>
		/// Sampled at the bolt length to give the base bolt count per run.
		/// </summary>
		public AnimationCurve ThunderPerMeter;

		[HideInInspector]
		public TeslaUnderGroup UnderGroup;

		[HideInInspector]
		public bool IsExtremity = false;

		[HideInInspector]
		public int Index = 0;

		[HideInInspector]
		public bool FeedbackFinished;
		
		[HideInInspector]
		public bool ThunderFinished;

		[HideInInspector]
		public bool IsLast;


		[HideInInspector]
		public bool OnScreen;

		[HideInInspector]
		public bool IsFirst;

		private bool m_disabled = false;

		private float m_updateTimer;
		
		/// <summary>
		/// Number of coils currently inside the widened view, shared by all coils; the looping
		/// static sound starts with the first one counted and stops after the last one leaves.
		/// </summary>
		public static int TeslaOnScreen = 0;

		private ThunderInfos m_thunder;

		/// <summary>
		/// Built from this coil to itself, so its direction is zero; it supplies only the spark
		/// start and shadow positions.
		/// </summary>
		private ThunderInfos m_staticThunder;

		/// <summary>
		/// Set by the first Start after ResetPositions, so grouping runs once per reset.
		/// </summary>
		static private bool s_launched;
		/// <summary>
		/// Must run before any SetGroup, since TeslaGroups has no other initializer; it clears the
		/// groups, the under-group numbering and the launch flag.
		/// </summary>
		public static void ResetPositions()
		{
				TeslaGroup.TeslaGroups = new Dictionary<Transform, TeslaGroup>();
				TeslaUnderGroup.UndergroupsCount = 0;
				s_launched = false;
		}
		// Use this for initialization
		void Start()
		{
				int techTreeBranchLevel = 1;
				if (LevelAttack.PlayerToAttack != null)
				{
						techTreeBranchLevel = LevelAttack.PlayerToAttack.TechTreeBranchLevel("Tesla");
				}
				// Groups are built from whatever coils have called SetGroup by the time the first
				// coil starts, and TeslaOnScreen restarts at zero.
				if (!s_launched)
				{
						s_launched = true;
						TeslaGroup.Start();
						TeslaOnScreen = 0;
				}

				m_staticThunder = new ThunderInfos(this, this);

		}

		/// <summary>
		/// Registers this coil under the parent's group and creates the group on first use; a
		/// repeated index replaces the earlier coil.
		/// </summary>
		public void SetGroup(Transform parent, int index)
		{
				Index = index;
        if (!TeslaGroup.TeslaGroups.ContainsKey(parent)) {
            new TeslaGroup(parent, this);
        } else {
            TeslaGroup.TeslaGroups[parent].TeslasByIndex[index] = this;
        }
		}

		/// <summary>
		/// Links this coil to the one at Index + 1 and collects the unbroken run of indexes above
		/// and below it. Example: indexes 0, 1, 2, 5, 6 give coil 1 the list [1, 2, 0] and coil 5
		/// the list [5, 6]. The run then joins an existing under-group that holds this coil, or
		/// becomes a new one.
		/// </summary>
		public void FindUnderGroup(TeslaGroup group)
		{
				List<TeslaFieldBehavior> lGroup = new List<TeslaFieldBehavior>();
				lGroup.Add(this);
				int currentIndex = Index;
				TeslaFieldBehavior tesla;
				if(group.TeslasByIndex.TryGetValue(Index + 1, out tesla))
				{
						NextPoint = tesla;
				}

				while (group.TeslasByIndex.TryGetValue(++currentIndex, out tesla))
				{
						lGroup.Add(tesla);
				}
				currentIndex =Index;
				while (group.TeslasByIndex.TryGetValue(--currentIndex, out tesla))
				{
						lGroup.Add(tesla);
				}		

				UnderGroup = TeslaUnderGroup.FindUnderGroup(group, lGroup);
		}

		/// <summary>
		/// Both read m_thunder, so they need NextPoint to have been set.
		/// </summary>
		public float Distance { get { return m_thunder.Distance; } }
		public float ThunderLifeTime { get { return m_thunder.LifeTime; } }

		public void StartFeedBack(float delay = 0)
		{
				StartCoroutine(FeedBack(delay));
		}
	
		/// <summary>
		/// Only sets FeedbackFinished after the delay; the running FeedBack loop ends at its next
		/// check.
		/// </summary>
		public void StopFeedBack(float delay = 0)
		{
				StartCoroutine(StopFeedBackSelf(delay));

		}

		IEnumerator StopFeedBackSelf(float delay)
		{
				yield return new WaitForSeconds(delay);
				FeedbackFinished = true;
		}
		/// <summary>
		/// Clears the stop flag and waits. If the under-group is visible at that moment, it emits a
		/// static spark with a shadow at random intervals between DelayBetweenThunderFB and
		/// DelayBetweenThunderFBMax until FeedbackFinished is set; off screen it ends without
		/// looping.
		/// </summary>
		IEnumerator FeedBack(float delay = 0)
		{
				FeedbackFinished = false;

				yield return new WaitForSeconds(delay);
	
				if (UnderGroup.OnScreen)
				{
						while (!FeedbackFinished)
						{

								string shootObject = "Shoot_0006_0003";
								// Destroyed coils use a different shoot sprite.
								if (m_disabled)
										shootObject = "Shoot_0006_0002";
	
								// Random.Range with int bounds excludes 2, so the sign argument is
								// -1 or 1 with equal chance.
								var shoot = ShootManager.Instance.AddSpecialShootStatic(m_staticThunder.StartPosition, shootObject, null, 0, 0, DelayBetweenThunderFB * 2, 0, (UnityEngine.Random.Range(0, 2) == 0) ? -1 : 1, 0, 2, 0, true);
								var shadowPosition = m_staticThunder.ShadowPosition;
	
								ShootManager.Instance.AddShadow(shadowPosition, 0, Vector3.zero, TeslaFieldBehavior.Speed, 100, 0.5f, 3);
								yield return new WaitForSeconds(UnityEngine.Random.Range(DelayBetweenThunderFB, DelayBetweenThunderFBMax));

						}					

				}
		}

		/// <summary>
		/// A pending stop also ends a run that LaunchLightning restarts before the delay expires,
		/// since both share ThunderFinished.
		/// </summary>
		public void StopLightning(float delay = 0)
		{
				if(ThunderFinished == true)
				{
						return;
				}
				StartCoroutine( StopThunder(delay));
		}

		IEnumerator StopThunder(float delay)
		{
				yield return new WaitForSeconds(delay);

				if (!ThunderFinished)
				{
						ThunderFinished = true;
				}

		}




		public void LaunchLightning(float delay = 0)
		{
				StartCoroutine(LaunchSelfThunders(delay));
			
		
		}



		IEnumerator LaunchSelfThunders(float delay)
		{
				ThunderFinished = false;
				// Ends this coil's spark loop so that bolts replace the sparks.
				FeedbackFinished = true;
				yield return new WaitForSeconds(delay);
				if (UnderGroup.OnScreen)
				{
						AudioController.Play("Fight_Veh_Tesla_Shot_Rnd");
						while (!ThunderFinished)
						{
							


								// The wait comes before each shot, so the first bolt leaves one
								// DelayBetweenThunder after the delay.
								yield return new WaitForSeconds(m_thunder.DelayBetweenThunder);
								string shootObject = "Shoot_0006_0003";
								if (m_disabled)
										shootObject = "Shoot_0006_0002";
								var shoot = ShootManager.Instance.AddSpecialShoot(m_thunder.StartPosition, shootObject, null, 3000, 50, m_thunder.Distance, m_thunder.Direction, TeslaFieldBehavior.Speed, 0, 3, DamageRadius, true);

								ShootManager.Instance.AddShadow(m_thunder.ShadowPosition, m_thunder.ShadowDistance, m_thunder.ShadowDirection, TeslaFieldBehavior.Speed, 20, 0.4f, 3);
						}	
				}
				else
				{
						// Off screen no bolts are shot; the coroutine only waits the length of a
						// full run, about 1 s (42 × 1/42 in the ThunderInfos example).
						yield return new WaitForSeconds(m_thunder.ThundersCount * m_thunder.DelayBetweenThunder);

				}
				
		}
		
		
		void Update()
		{
				if (IsFirst)
				{
						UnderGroup.Update();
				}
				// Visibility is sampled on a timer rather than every frame.
				m_updateTimer -= Time.deltaTime;
				if (m_updateTimer < 0)
				{
						Vector3 viewPoint = Camera.main.WorldToViewportPoint(transform.position);
						// Bounds reach 0.7 past the left and right edges, 0.5 above and 0.85
						// below, so coils count as visible before they enter the screen.
						if (viewPoint.x > -0.7f && viewPoint.x < 1.7f && viewPoint.y < 1.5f && viewPoint.y > -0.85f)
						{
								if (!OnScreen)
								{		
										OnScreen = true;
										// Starts the shared loop only for the first visible coil.
										if (TeslaOnScreen <= 0)
										{
												AudioController.Play("Fol_Veh_Tesla_Static_Lp");
										}
										TeslaOnScreen ++;
										UnderGroup.ComputeOnScreen();
								}
						}
						else if (OnScreen)
						{
								OnScreen = false;
								TeslaOnScreen --;
								// Clamped back to zero so the counter never stays negative.
								if (TeslaOnScreen <= 0)
								{
										AudioController.Stop("Fol_Veh_Tesla_Static_Lp");
										TeslaOnScreen = 0;
								}
								UnderGroup.ComputeOnScreen();
						}

						// C# % keeps the sign, so the interval varies with horizontal position: x
						// = 0.5 gives 0.15 s, x = -0.3 gives 0.07 s, x = 1.9 gives 0.29 s.
						m_updateTimer = UpdateDelay*(1 + (viewPoint.x % 2.0f));
				}
		}

		public bool IsActive()
		{
			return !m_disabled;
		}

		/// <summary>
		/// Halts both the bolt and the spark loops at their next check.
		/// </summary>
		public void OnGroupDestroy()
		{
				ThunderFinished = true;
				FeedbackFinished = true;
		}

		

		/// <summary>
		/// Plays the hit animation, spawns the explosion at BurstRoot after 1.5 s, plays the burst,
		/// and removes the object 0.1 s later; it must be run through StartCoroutine.
		/// </summary>
		public IEnumerator DestroyPlot()
		{
				GetComponent<SpriteAnimable>().PlayAnimation("Hit");

				yield return new WaitForSeconds(1.5f);

				GameObject explosion = GameObjectExtension.Instantiate("Feedbacks/Explosion", BurstRoot.position, Quaternion.Euler(30, 45, 0));

				GetComponent<SpriteAnimable>().PlayAnimation("Burst");
				yield return new WaitForSeconds(UpdateDelay);
				GameObject.Destroy(gameObject);
		}

		/// <summary>
		/// Tells the under-group first, so it re-sorts and relinks without this coil. It then stops
		/// the loops, switches to the disabled sprite and starts the destruction sequence.
		/// </summary>
		public void DestroyTrap()
		{
				UnderGroup.OnDestroyChild(this);
				ThunderFinished = true;
				m_disabled = true;
				FeedbackFinished = true;
				StartCoroutine(DestroyPlot());
		}

		public Vector3 GetTargetPoint()
		{
				return BurstRoot.position;
		}

		/// <summary>
		/// Precomputes one bolt path from self's high point to next's, along with its shot timing.
		/// </summary>
		public class ThunderInfos
		{
				public ThunderInfos(TeslaFieldBehavior self, TeslaFieldBehavior next)
				{
						StartPosition = self.HighPoint.position;

						Direction = next.HighPoint.position - StartPosition;
						
						// When self and next are the same, the direction is zero and so is its
						// normalized form, so the offset has no effect.
						StartPosition -= Direction.normalized * self.StartingOffset;

						// Computed before the camera shift below, so the shadow does not move with
						// it; for a level pair it lands at y = -0.5.
						ShadowPosition = StartPosition - Vector3.up * (self.HighPoint.position.y + 0.5f);

						// Shifts the bolt start 0.65 along the camera's right axis and 0.25 down
						// its up axis.
						StartPosition += Camera.main.transform.right * 0.65f + Camera.main.transform.up * -0.25f;



						// Distance includes ComingOffset, so the overshoot counts toward the
						// flight time and the bolt count.
						Direction += Direction.normalized * self.ComingOffset;
						Distance = Direction.magnitude;
						ShadowDirection = Direction;
						ShadowDirection.y = 0;
						ShadowDistance = ShadowDirection.magnitude;

						// Example: Distance 9 gives (9 - 1) / 40 = 0.2 s.
						LifeTime = (Distance - 1) / TeslaFieldBehavior.Speed;
						// Example: a curve value of 10 with offset 20 gives (10 + 20) × 1.4 = 42
						// bolts; the cast truncates.
						ThundersCount = (int)((self.ThunderPerMeter.Evaluate(Distance) + self.ThunderNumberOffset) * TeslaFieldBehavior.LaunchingDuration);
						// Near 0 when the bolt runs into the screen depth, near 1 when it runs
						// across the screen.
						float offset = Math.Abs(Vector3.Dot(Camera.main.transform.right.normalized, Direction.normalized));

						if (offset < 0.5f)
						{
								ThundersCount /= (int)(1 + (.5f - offset) * (3f / 2));
						}
						// Spreads the count over one second: 42 bolts are about 0.024 s apart.
						DelayBetweenThunder = 1.0f / ThundersCount;

						// Run length plus the flight time of the last bolt: 1 + 0.2 = 1.2 s in the
						// example.
						TotalShootTime = ThundersCount * DelayBetweenThunder + LifeTime;

				}

				public Vector3 StartPosition;
				public Vector3 Direction;
				public float Distance;
				public Vector3 ShadowPosition;
				public Vector3 ShadowDirection;
				public float ShadowDistance;
				public float LifeTime;
				public int ThundersCount;
				public float DelayBetweenThunder;
				public float TotalShootTime;
		}

}



/// <summary>
/// All coils under one parent transform, keyed by Index and split into under-groups.
/// </summary>
public class TeslaGroup
{

		/// <summary>
		/// Stores itself in the static map, replacing any group already stored for that parent.
		/// </summary>
		public TeslaGroup(Transform parent, TeslaFieldBehavior child)
		{
				Parent = parent;
				TeslasByIndex = new Dictionary<int, TeslaFieldBehavior>() { { child.Index, child } };
				TeslaGroups[parent] = this;

		}

		static public Dictionary<Transform, TeslaGroup> TeslaGroups;

		public Transform Parent;

		public Dictionary<int, TeslaFieldBehavior> TeslasByIndex;

		public List<TeslaUnderGroup> UnderGroups;

		public bool Initialized;

		/// <summary>
		/// Runs once per reset from the first coil's Start; every registered group is split, sorted
		/// and linked.
		/// </summary>
		static public void Start()
		{
				foreach (var group in TeslaGroups.Values)
				{
						group.ComputeUnderGroups();
				}
		}

		bool UpOrDownExists(int index)
		{
				return false;

		}

		/// <summary>
		/// UnderGroups must be a fresh list before the coils search it. Sorting and linking each
		/// under-group waits until every coil has been assigned.
		/// </summary>
		public void ComputeUnderGroups()
		{
				UnderGroups = new List<TeslaUnderGroup>();
				foreach (var tesla in TeslasByIndex.Values)
				{
						tesla.FindUnderGroup(this);
				}
				foreach (var underGroup in UnderGroups)
				{					
						underGroup.ComputeFirstChildren();
				}	
		}
}


/// <summary>
/// A run of consecutively indexed coils that fire in rotation.
/// </summary>
public class TeslaUnderGroup
{

		/// <summary>
		/// Points every member at this under-group and numbers it from the shared counter; Update
		/// uses the parity of that number.
		/// </summary>
		public TeslaUnderGroup(List<TeslaFieldBehavior> members)
		{

				foreach (var tesla in members)
				{
						tesla.UnderGroup = this;
				}
				m_teslaMembers.AddRange(members );
				m_underGroupIndex = UndergroupsCount++;
		}


		public static int UndergroupsCount = 0;

		public TeslaFieldBehavior First;

		public int StartIndex;

		private int m_underGroupIndex = 0;

		private float m_timer;

		private float m_nextActionTime;

		private bool m_disabled;

		public bool OnScreen;

		/// <summary>
		/// Window around CurrentIndex: slots 0 to 4 hold the current coil and the next four, slots
		/// 5 and 6 the coils two and one behind, all wrapping.
		/// </summary>
		private TeslaFieldBehavior[] m_currentTeslaList = new TeslaFieldBehavior[7];

		public List<TeslaFieldBehavior> SortedMemberList = new List<TeslaFieldBehavior>();

		private List<TeslaFieldBehavior> m_teslaMembers = new List<TeslaFieldBehavior>();
		/// <summary>
		/// Returns the under-group that already holds the list's first coil. Otherwise it builds
		/// one from the list with duplicates removed and adds it to the group.
		/// </summary>
		public static TeslaUnderGroup FindUnderGroup(TeslaGroup group, List<TeslaFieldBehavior> groupedTeslas)
		{
				foreach (var underGroup in group.UnderGroups)
				{
						
						if ( underGroup.ContainsMember(groupedTeslas[0]))
						{
								return underGroup;
						}	

				}	
			   // We need to copy because of a difference of behavior between android and editor on .Distinct()
				List<TeslaFieldBehavior> lCopy = new List<TeslaFieldBehavior>();
				foreach(var tesla in groupedTeslas)
				{
						if (!lCopy.Contains(tesla))
						{
								lCopy.Add(tesla);
						}
				}

				var _underGroup = new TeslaUnderGroup(lCopy);
				group.UnderGroups.Add(_underGroup);
				return _underGroup;
		}
		private bool launched;
		private int m_currentIndex;
		public void Update()
		{
				// Parses as (TeslaSweepedPercent > 0 && even number) || m_disabled, so while that
				// percentage is positive, even-numbered under-groups pause.
				if (GlobalsVariables.TeslaSweepedPercent > 0 && m_underGroupIndex % 2 == 0 || m_disabled)
				{
						return;
				}
				m_timer += Time.deltaTime;
				if (m_timer < m_nextActionTime && !m_disabled)
				{
						return;
				}
				// Reached once m_nextActionTime has elapsed since the last step.
				m_timer = 0;
				// With TeslaSize 1 or fewer than three members, the coil behind the current one
				// stops after ThunderLifeTime × (TeslaSpeed + 0.5), unless the current coil is
				// last.
				if (GlobalsVariables.TeslaSize == 1 || SortedMemberList.Count < 3)
				{
						if (!m_currentTeslaList[0].IsLast)
						{
								m_currentTeslaList[6].StopLightning(First.ThunderLifeTime * (GlobalsVariables.TeslaSpeed + 0.5f));

						}
				}
				else if (GlobalsVariables.TeslaSize == 2)
				{
						// With TeslaSize 2 the coil two behind is stopped instead, so two adjacent
						// coils fire at once, unless the coil behind is last.
						if (!m_currentTeslaList[6].IsLast)
						{
								m_currentTeslaList[5].StopLightning(First.ThunderLifeTime);
						}
				}

				// The current coil fires, and its next neighbour's sparks stop after one bolt
				// lifetime; a last coil fires nothing.
				if (!m_currentTeslaList[0].IsLast)
				{
						m_currentTeslaList[0].LaunchLightning();
						m_currentTeslaList[1].StopFeedBack(First.ThunderLifeTime);
				}
				else
				{
						m_currentTeslaList[0].FeedbackFinished = true;
				}
				// When the coil behind is the last one, the coil two behind is stopped as well.
				if (m_currentTeslaList[6].IsLast)
				{
						m_currentTeslaList[5].StopLightning(First.ThunderLifeTime);
				}

				// The coil two ahead starts sparking after TeslaSpeed seconds; the index then
				// advances and refills the window.
				m_currentTeslaList[2].StartFeedBack(GlobalsVariables.TeslaSpeed);
				CurrentIndex++;
				if (m_currentTeslaList[0].IsLast)
				{
						m_nextActionTime = First.ThunderLifeTime; // attendre si on est en derniere position que le tir sois fini pour pas couper le tir de tesla  
				}
				else
				{
						// Example: DelayChangingPlot 3 and TeslaSpeed 0.5 give a step every 1.5 s.
						m_nextActionTime = First.DelayChangingPlot * GlobalsVariables.TeslaSpeed;
				}
		}

		private void LaunchFeedBack()
		{}

		/// <summary>
		/// Values at or past the member count wrap to 0. Example with 4 members at index 3: the
		/// slots hold 3, 0, 1, 2, 3, 1, 2. The list must hold at least one member.
		/// </summary>
		public int CurrentIndex
		{
				get
				{
						return m_currentIndex;
				}
				set
				{
						if (value >= SortedMemberList.Count)
						{
								m_currentIndex = 0;								
						}				
						else
						{
								m_currentIndex = value;						
						}
						m_currentTeslaList[0] = SortedMemberList[m_currentIndex];
						m_currentTeslaList[1] = SortedMemberList[(m_currentIndex + 1) % SortedMemberList.Count];
						m_currentTeslaList[2] = SortedMemberList[(m_currentIndex + 2) % SortedMemberList.Count];
						m_currentTeslaList[3] = SortedMemberList[(m_currentIndex + 3) % SortedMemberList.Count];
						m_currentTeslaList[4] = SortedMemberList[(m_currentIndex + 4) % SortedMemberList.Count];
						m_currentTeslaList[5] = SortedMemberList[mod(m_currentIndex - 2, SortedMemberList.Count)];
						m_currentTeslaList[6] = SortedMemberList[mod(m_currentIndex - 1, SortedMemberList.Count)];

				}
		}



		/// <summary>
		/// Keeps the remainder in [0, m): C# gives -1 % 4 = -1, which this turns into 3.
		/// </summary>
		private int mod(int x, int m)
		{
				int r = x % m;
				return r < 0 ? r + m : r;
		}

		/// <summary>
		/// Halts every member, flags only the given coil as first, and disables stepping.
		/// </summary>
		public void Unregister(TeslaFieldBehavior tesla)
		{
				for (int i = 0; i < SortedMemberList.Count; i++)
				{
						SortedMemberList[i].IsFirst = SortedMemberList[i] == tesla;
						SortedMemberList[i].OnGroupDestroy();
				}
				CurrentIndex = 0;	
				m_disabled = true;
		}

		/// <summary>
		/// With two or more coils left, it re-sorts, halts every member, and relinks any coil that
		/// pointed at the removed one to its successor in sorted order. With one or none left, it
		/// stops and destroys the remainder and disables the under-group. The window is rebuilt
		/// either way.
		/// </summary>
		public void OnDestroyChild(TeslaFieldBehavior tesla)
		{
				m_teslaMembers.Remove(tesla);
				if (m_teslaMembers.Count > 1)
				{
						ComputeFirstChildren();
						for (int i = m_teslaMembers.Count - 1; i >= 0; i--)
						{
								SortedMemberList[i].OnGroupDestroy();
								if (SortedMemberList[i].NextPoint == tesla)
								{
										SortedMemberList[i].NextPoint = SortedMemberList[(i + 1) % SortedMemberList.Count];
								}
						}
				}
				else
				{
						for (int i = m_teslaMembers.Count - 1; i >= 0; i--)
						{
								m_teslaMembers[i].StopLightning();
								m_teslaMembers[i].StartCoroutine( m_teslaMembers[i].DestroyPlot());
								m_teslaMembers.RemoveAt(i);
						}		
						
						m_disabled = true;
				}
				CurrentIndex = 0;	
		}

		private bool ContainsMember(TeslaFieldBehavior teslaFieldBehavior)
		{
				return m_teslaMembers.Contains(teslaFieldBehavior);
		}

		/// <summary>
		/// Sorts by Index, makes the lowest member the first (the one driving Update) and links the
		/// highest back to it. IsExtremity is set before NextPoint because the setter reads it.
		/// </summary>
		internal void ComputeFirstChildren()
		{
				SortedMemberList = m_teslaMembers.OrderBy(o => o.Index).ToList();
				First = this.SortedMemberList[0];

				First.IsFirst = true;

				SortedMemberList[SortedMemberList.Count - 1].IsExtremity = true;
				SortedMemberList[SortedMemberList.Count - 1].NextPoint = First;

				m_nextActionTime = First.DelayChangingPlot * GlobalsVariables.TeslaSpeed;

				CurrentIndex = 0;
		}

		/// <summary>
		/// The under-group is visible if any member is.
		/// </summary>
		internal void ComputeOnScreen()
		{
				 OnScreen = false;
				foreach ( var tesla in m_teslaMembers)
				{
						OnScreen |= tesla.OnScreen;
				}
				
		}
}
