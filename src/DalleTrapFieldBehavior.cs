/*
 * Runs a floor trap that watches the units in its trigger and, once a vulnerable one comes within
 * a squared horizontal radius, shakes for half a second and then launches the units inside a
 * six-point outline. Start registers the instance in DalleList and sizes the skull and the radius.
 * Update starts the Execute coroutine, which calls PrepareDamages to fill m_unitsToKill, plays the
 * jump visuals and hands that list to Jump. Jump gives each listed unit a SoldierEjectionAnimation
 * and, if a reactivation delay is set, lowers the trap, crushes whatever now stands inside it and
 * re-arms. Texture indices and atlases are static, filled once by whichever instance initializes
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DalleTrapFieldBehavior : TriggerBehavior {
	
	#region GameplayDesign
	[Header("Gameplay Design")]
	public float AreaEffectSize = 1.9f; 
	public const float AreaSplashErase = 25.0f; 
	public float WaitingInAirDelayMin = 0.3f; 
	public float WaitingInAirDelayMax = 0.6f; 
	#endregion
	
	#region AnimationDesign
	[Header("Animation Design")]
	public float SpeedIncrement = 20.0f; 
	public float AngleRandomAmplitudeMax = 0.1f; 
	public float UpDuration = 0.5f; 
	public float JumpingSpeed = 200; 
	/// <summary>
	/// Indexed by tech level minus one, and any index past the end takes the last entry: level 1
	/// uses 0.0, level 2 uses 1.0, level 6 uses 1.25.
	/// </summary>
	public float[] ScalesByLevel = new float[]{0.0f, 1.0f, 1.25f, 1.25f}; 
	
	public float HeightExplosion = 3f; 
	#endregion
	
	
	#region ObjectReferences
	[Header("Object References")]
	public Vector3 Offset; 
	public SpriteAnimable SpriteAnimableScript; 
	public exSprite UnderSprite; 
	public exSprite OnSprite; 
	public string UnderTextureName; 
	public string OnGroundTextureName; 
	public string OnTextureName; 
	/// <summary>
	/// Needs at least six transforms, read as the corners of the trap outline; IsUnitInTrap tests
	/// the edges 0-1, 1-2 and so on up to 5-0.
	/// </summary>
	public Transform[] ReferencePositions1; 
	public GameObject SkullUnder; 
	public GameObject SkullOn; 
	public SpriteAnimable RivetAnimation; 
	public Transform BurstSprite; 
	public GameObject BurstHole; 
	#endregion
	
	/// <summary>
	/// Jump waits this much less than Animations[1] lasts, swaps the under texture, then waits this
	/// long before the rest of the reset.
	/// </summary>
	private const float CheatDelay = 0.55f;
	
	/// <summary>
	/// Edge endpoints written by IsUnitOutOfArea just before it calls zOfCurrentCurve, which reads
	/// them; calling zOfCurrentCurve on its own uses whatever edge was set last.
	/// </summary>
	private float m_x1;
	private float m_x2;
	private float m_z1;
	private float m_z2;
	private List<Unit> m_unitsToKill = new List<Unit>(); 
	public static List<DalleTrapFieldBehavior> DalleList = new List<DalleTrapFieldBehavior>();
	
	private bool m_disableable = true; 

	private static int s_onGroundTextureIndex; 
	private static int s_underTextureIndex; 
	private static int s_onTextureIndex; 
	
	private static exAtlas OnAtlas;
	private static exAtlas UnderAtlas;
	
	private float m_areaEffectSize; 
	
	private bool m_isExecuting = false; 
	
	private static bool s_initialized = false; 
	private float m_skullScale; 
	
	public bool Disableable {
		get {
			return m_disableable;
		}
	}
	
	protected override bool ManualExecute {
		get {
			return true;
		}
	}
	
	public static void ResetList()
	{
		DalleList = new List<DalleTrapFieldBehavior>();
	}
	
	// Use this for initialization
	void Start () 
	{
		// Only the first instance to get here pushes its ejection tuning into
		// SoldierEjectionAnimation; later instances keep that tuning even if their own fields
		// differ.
		if(!s_initialized){
			InitializeIndexTextures();
			InitializeEjection(); 
		}
		
		SkullOn.renderer.enabled = false; 
		
		int level = 1;
		
		if(LevelAttack.PlayerToAttack != null) level = LevelAttack.PlayerToAttack.TechTreeBranchLevel("DalleTrapRoot");
		
		InitializeSkull(level-1); 
		
		transform.localScale = Vector3.one * GlobalsVariables.DalleTrapSize; 
		
		m_areaEffectSize = transform.localScale.x * AreaEffectSize; 
		m_areaEffectSize *= m_areaEffectSize;
		
		DalleList.Add(this);
	}

	private bool m_disabled = false; 
	public void DisableSelf(){
		m_disableable = false; 
		m_disabled =true; 
	}
	
	public void Rivet(){
		Vector3 rot = BurstSprite.localRotation.eulerAngles;
		// Random.value times six truncates to 0 through 6, so the burst gets a random multiple of
		// 60 degrees, where 6 gives 360, the same as 0.
		BurstSprite.localRotation = Quaternion.Euler(new Vector3(rot.x, rot.y, 60 * ((int)(UnityEngine.Random.value * 6)))); 
		float scaleDif = Mathf.Clamp(MaxStainSize-MinStainSize,0f,MaxStainSize); 
		BurstSprite.localScale = new Vector3(UnityEngine.Random.value*scaleDif + MinStainSize, UnityEngine.Random.value*scaleDif + MinStainSize, 0.0f); 
		BurstSprite.gameObject.SetActive(true); 
		BurstHole.SetActive(true); 
		RivetAnimation.gameObject.SetActive(false); 
	}
	
	public float MinStainSize = 1.5f; 
	public float MaxStainSize = 2.5f; 
	
	private void InitializeSkull(int level){
		if(level>=ScalesByLevel.Length){
			m_skullScale = ScalesByLevel[ScalesByLevel.Length-1]; 
		}else{
			m_skullScale = ScalesByLevel[level]; 
		}
		
		SkullOn.transform.localScale*=m_skullScale;
		SkullUnder.transform.localScale*=m_skullScale; 
	}
	
	private void InitializeEjection(){
		SoldierEjectionAnimation.InitializeAttributes(SpeedIncrement, UpDuration, WaitingInAirDelayMin, WaitingInAirDelayMax, AngleRandomAmplitudeMax, HeightExplosion  ); 
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(m_disabled) return; 
		
		base.Update();
		
		if(m_unitsInTrigger.Count < 1 || m_isExecuting) 
			return; 
		
		if(!CheckForTrappedUnits()) return; 
		
		m_disableable = false; 
		StartCoroutine(Execute()); 
	}
	
	private bool CheckForTrappedUnits(){
		for(int i = 0; i < m_unitsInTrigger.Count; ++i){
			Unit unit  = m_unitsInTrigger[i]; 
			if(unit.Invulnerable)
				continue; 
			
			// Compares squared distance in the horizontal plane with the squared radius from
			// Start; invulnerable units never set the trap off.
			if(GenericTool.GetDistanceWithoutYSq(transform.position,unit.Position) < m_areaEffectSize){
				return true; 
			}
		}
		return false; 
	}
	
	
	/// <summary>
	/// Plays the launch visuals and turns off the collider without collecting or hurting any unit;
	/// it initializes the shared textures itself in case no instance has run Start yet.
	/// </summary>
	public void Disable(){
		
		if(!s_initialized){
			InitializeIndexTextures();
			InitializeEjection(); 
		}
		
		PlayJumpAnimation(); 
		
		GetComponent<SphereCollider>().enabled = false; 
	}
	
	private IEnumerator Execute(){
		
		// With invincibility active the coroutine ends before m_isExecuting is set, so Update can
		// start it again on a later frame.
		if(PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility) yield break; 
		
		m_isExecuting = true; 
		
		SpriteAnimableScript.PlayAnimation("Shake"); 
		AudioController.Play("Fight_Veh_SlagTrap_Shaking_Lp"); 
		
		yield return new WaitForSeconds(0.5f); 
		
		if(m_disabled) {
			SpriteAnimableScript.DisposeCurrentAnimation(); 
			yield break; 
		}
		
		PrepareDamages(); 
		PlayJumpAnimation(); 
		
		StartCoroutine(Jump());
	}
	
	private void PlayJumpAnimation(){
		UnderSprite.SetSprite(UnderAtlas, s_underTextureIndex); 
		OnSprite.enabled = true; 
		SkullUnder.renderer.enabled = false; 
		SkullOn.renderer.enabled = true; 
		SpriteAnimableScript.PlayAnimation("Jump"); 
		AudioController.Play("Fight_Veh_SlagTrap_Launch"); 
	}
	
	private bool IsUnitInTrap(Unit unit){
		Transform[] sources = ReferencePositions1; 
		// Quick rejection: a unit inside the z band between corners 0 and 3 but left of corner 4
		// or right of corner 1 is out.
		if((unit.Position.x < sources[4].position.x || unit.Position.x > sources[1].position.x) && unit.Position.z > sources[0].position.z && unit.Position.z < sources[3].position.z){
			return false; 
		}
		
		int index = 1; 
		for(int k = 0; k < 6; ++k){
			if(IsUnitOutOfArea(unit,ReferencePositions1[k].position, ReferencePositions1[index].position)){
				return false; 
			}
			
			index++; 
			index %=6; 
		}
		return true;  
	}
	
	
	
	private bool IsUnitOutOfArea(Unit unit, Vector3 pos1, Vector3 pos2){
		
		m_x1 = pos1.x; 
		m_x2 = pos2.x; 
		
		m_z1 = pos1.z; 
		m_z2 = pos2.z; 
		
		// Which side counts as inside depends on the edge's x direction: on edges running toward
		// larger x the unit must not be above the line in z, on the others not below it.
		float z = zOfCurrentCurve(unit.Position.x); 
		
		//case bifurcated
		if(m_x2 > m_x1){
			if(unit.Position.z > z) 
				return true; 
		}else{
			if(unit.Position.z < z) 
				return true; 
		}
		
		return false; 
	}
	
	public float zOfCurrentCurve(float x){ //(y1-y2)/(x1-x2)
		//y=mx+b    m = (y2-y1)/(x2-x1) 
		// b = y - m*x
		float m = (m_z2 - m_z1)/(m_x2 - m_x1);
		
		// Line through the two stored endpoints: from (0,0) to (2,4), m is 2 and b is 0, so x = 1
		// gives z = 2.
		float b = m_z1 - (m_x1 * m); 
		
		return m * x + b; 
	}
	
	
	
	private void PrepareDamages(){
		m_unitsToKill = new List<Unit>(); 
		
		//actualizacion para que registre siempre las muertes
		
		int tileIndex = -1; 
		
		if(GetComponent<MacroItemInformation>()!=null){
			tileIndex = GetComponent<MacroItemInformation>().MacroTileIndex; 
		}
		
		// On a tile, DisableLoseSoldier is held true while the list is built, then the count is
		// reported once through AddLoseSoldierFromItemAction and the flag is cleared.
		if(tileIndex != -1) 	GameHistoriesManager.Instance.DisableLoseSoldier = true; 
		
		for(int j = 0; j < m_unitsInTrigger.Count; ++j){
			
			Unit unit = m_unitsInTrigger[j]; 
			if(IsUnitInTrap(unit)){
				m_unitsToKill.Add(unit); 
			}
		}
		int count = m_unitsToKill.Count; ;
		
		if(tileIndex != -1) {
			GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(count, GetComponent<MacroItemInformation>());
			GameHistoriesManager.Instance.DisableLoseSoldier = false; 
		}
	}
	
	private void DoCrushDamages(bool ExplodeOnKill = true){
		
		for(int k = 0; k < m_unitsToKill.Count; ++k){
			Unit unit = m_unitsToKill[k]; 
			
			if(unit is Soldier){ 
				(unit as Soldier).ExplodeOnKill = ExplodeOnKill; 
				AudioController.Play("Fight_Veh_SlagTrap_Sprouich"); 
				
			}
			// Units already at zero life are skipped; others are hit for one more than their
			// remaining life.
			if(unit.Life>0)unit.Hit(unit.Life+1); 
		}
	}
	
	private IEnumerator Jump(){
		
		// Reset receives the launched units' indexes before any animation is built, restarting the
		// shared stagger delay and letting landing targets avoid these units.
		List<int> units = new List<int>(); 
		
		for(int k = 0; k < m_unitsToKill.Count; ++k){
			units.Add(m_unitsToKill[k].Index); 
		}
		
		SoldierEjectionAnimation.Reset(units);
		for(int k = 0; k < m_unitsToKill.Count; ++k){
			Unit unit = m_unitsToKill[k]; 
			if(!(unit is Mercenary)) unit.IsParalyzed = true;
			unit.Animations.Add(new SoldierEjectionAnimation(unit,"Ejection",JumpingSpeed));
			AudioController.Play("Fight_Veh_SlagTrap_SoldierEjection"); 
		}
		
		yield return new WaitForSeconds(SpriteAnimableScript.Animations[0].AnimDuration); 
		
		// A delay of -1 leaves the trap raised and m_isExecuting true, so it never fires again.
		if(GlobalsVariables.DalleTrapReactivationDelay != -1){
			yield return new WaitForSeconds(GlobalsVariables.DalleTrapReactivationDelay); 
			SpriteAnimableScript.PlayAnimation("GoingDown"); 
			AudioController.Play("Fight_Veh_SlagTrap_Reboot");
			
			//cheat
			yield return new WaitForSeconds(SpriteAnimableScript.Animations[1].AnimDuration - CheatDelay); 
			
			UnderSprite.SetSprite(UnderAtlas, s_onGroundTextureIndex);
			
			yield return new WaitForSeconds(CheatDelay); 
			
			OnSprite.SetSprite(UnderAtlas, s_onGroundTextureIndex); 
			// Whatever stands inside the outline now is crushed with ExplodeOnKill off.
			KillUnder(); 
			
			SpriteAnimableScript.PlayAnimation("Transition"); 
			//cheat
			
			yield return new WaitForSeconds(SpriteAnimableScript.Animations[3].AnimDuration); 
			FinishAnimation(); 
			
			m_disableable = true;
		}
	}
	
	private void InitializeIndexTextures(){
		s_underTextureIndex = UnderSprite.atlas.GetIndexByName(UnderTextureName); 
		s_onGroundTextureIndex = UnderSprite.atlas.GetIndexByName(OnGroundTextureName); 
		s_onTextureIndex = OnSprite.atlas.GetIndexByName(OnTextureName); 
		s_initialized = true; 
		OnAtlas = OnSprite.atlas; 
		UnderAtlas = UnderSprite.atlas; 
	}
	
	private void FinishAnimation(){
		OnSprite.SetSprite(OnAtlas, s_onTextureIndex);
		OnSprite.enabled = false; 
		SkullUnder.renderer.enabled = true; 
		SkullOn.renderer.enabled = false; 
		m_isExecuting = false; 
	}
	
	private void KillUnder(){
		if(PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility) return; 
		PrepareDamages(); 
		DoCrushDamages(false); 
	}
}
