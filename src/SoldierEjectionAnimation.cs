/*
 * Animates one unit thrown by the trap: it rises along a slightly tilted direction while spinning,
 * waits a staggered time, is moved onto a random unit of the squads returned for index 0, drops
 * onto it and kills units within 1.5 horizontal units. Mercenaries instead go straight up and are
 * hit at the top. Reset must be called with the volley's unit indexes before its animations are
 * built, because the stagger delay, the landing-target list and the flying list are static and
 * shared by the whole volley.
 */
using UnityEngine;
using System.Collections.Generic; 

public class SoldierEjectionAnimation : UnitAnimation {
	
	
	//Variables para que salga mas dispersos
	
	public static float SpeedIncrement = 20.0f; 
	public static float AngleRandomAmplitudeMax = 0.1f; 
	public static float WaitingInAirDelayMin; 
	public static float WaitingInAirDelayMax = 1.0f; 
	
	public static float IncrementalSpeed = 0.25f; 
	public static float UpDuration = 0.5f; 
	public static float HeightExplosion = 3f; 
	
	/// <summary>
	/// Each new animation adds a random wait to s_currentIncrementedDelay;
	/// s_currentIncrementedIndex cycles 1, 2, 0 and is not reset between volleys.
	/// </summary>
	private static float s_currentIncrementedDelay; 
	private static int s_currentIncrementedIndex; 
	private static List<int> s_flyingUnits; 
	private static List<int> s_targetedUnits; 
	
	private enum State{
		GoingUp, 
		WaitingInAir, 
		GoingDown, 
	}
	
	public static void InitializeAttributes(float speedIncrement, float upDuration, float waitingInAirDelayMin, float waitingInAirDelayMax, float angleAmplitude, float heightExplosion = 3){
		SpeedIncrement = speedIncrement; 
		AngleRandomAmplitudeMax = angleAmplitude; 
		WaitingInAirDelayMin = waitingInAirDelayMin; 
		WaitingInAirDelayMax = waitingInAirDelayMax; 
		UpDuration = upDuration; 
		HeightExplosion = heightExplosion; 
	}
	
	public static  void Reset(List<int> flyingUnits){
		s_targetedUnits = new List<int>(); 
		s_flyingUnits = flyingUnits; 
		s_currentIncrementedDelay = 0; 
	}
	
	private Unit m_unit; 
	
	private State m_state;
	private float m_timer;
	
	private Vector3 m_direction; 
	private bool m_onground; 
	
	private float m_speed; 
	private float m_upDuration; 
	
	GameObject m_shadow;
	
	public SoldierEjectionAnimation(Unit unit, string name, float speed) : base(name)
	{
		m_unit = unit; 
		m_isMercenary = unit is Mercenary; 
		m_initialDrawingOffset = unit.DrawingOffset;
		unit.InitialDrawingOffset = unit.DrawingOffset;
		
		if(unit is Mercenary){
			(unit as Mercenary).MercenaryEjection = true; 
		
			m_direction = Vector3.up; 
		}else{//Porque si no los vehiculos no salen disparados
		
			// The tilt's sign depends on which side of squad 0's first unit the thrown unit is;
			// with amplitude 0.1, a unit left of it gets x in 0 to 0.1 and z in -0.1 to 0.
			if(SoldiersManager.Instance.GetSquad(0).FirstUnit.Position.x > unit.Position.x)
				m_direction = new Vector3(Random.Range(0.0f,AngleRandomAmplitudeMax),1,Random.Range(-AngleRandomAmplitudeMax,0)); 
			else m_direction = new Vector3(Random.Range(-AngleRandomAmplitudeMax,0),1,Random.Range(0.0f,AngleRandomAmplitudeMax)); 
		}
		
		// With delays 0.3 to 0.6, the first unit waits about 0.3 to 0.6 and the second that plus
		// another 0.3 to 0.6, so landings come one after another; from a fresh start with speed
		// 200 and increment 20, successive units get 220, 240, 200.
		s_currentIncrementedDelay += Random.Range(WaitingInAirDelayMin, WaitingInAirDelayMax); 
		s_currentIncrementedIndex ++; 
		s_currentIncrementedIndex %= 3; 
		m_timer = 0f;
		m_upDuration = UpDuration; 
		m_waitingInAir = s_currentIncrementedDelay; 
		m_speed = speed + SpeedIncrement * s_currentIncrementedIndex;
	}
	
	public override bool Dispose()
	{
		GameObject.Destroy(m_shadow);
		if(m_unit != null && !m_isMercenary)
		{
			
			m_unit.Position = m_targetPosition;	
			m_unit.DrawingOffset = m_initialDrawingOffset;
			
		}
		
		return false;
	}
	
	private Vector3 m_targetPosition; 
	private float m_height; 
	private float m_waitingInAir; 
	private Vector3 m_initialDrawingOffset; 
	private bool m_isMercenary;
	
	protected override bool UpdateInternal (Unit unit, float deltaTime)
	{
		
		
		// Advances by Time.deltaTime, not the deltaTime argument.
		m_timer += Time.deltaTime;
		
		switch(m_state)
		{
		case State.GoingUp:
			// Height grows linearly with time and the sprite spins at -500 degrees per second.
			unit.DrawingOffset = m_direction * m_speed * m_timer;
			unit.Rotation = m_timer * -500.0f;
			if(m_timer > m_upDuration)
			{
				if(unit is Mercenary){
					Mercenary merco = unit as Mercenary;
					
					
					
					Dispose(); 
					if(!merco.HasReviveCount){
						merco.DisappearAndDestroy(); 
					}
					merco.Hit(merco.Life+1); 
					
					
					return false; 
					
				}else{
					
					unit.Rotation=-180;
					m_state = State.WaitingInAir;
					m_timer = 0.0f; 
				}
			}
			unit.UpdateRotation = true;
		break;
		case State.WaitingInAir:
			
			if(m_timer > m_waitingInAir)
			{
				
				List<Squad> aux = SoldiersManager.Instance.GetSquads(0); 
				List<Unit> units = new List<Unit>(aux[0].Units); 
				
				for(int j = 1; j < aux.Count; ++j){
					units.AddRange(aux[j].Units); 
				}
				
				Unit targeted = units[Random.Range(0,units.Count)]; 
				
				// When more units stay on the ground than fly, rerolls until the target has not
				// been picked before; then rerolls away from flying units as long as there are
				// more units than flying ones.
				if(units.Count - s_flyingUnits.Count > s_flyingUnits.Count) { 
					while(s_targetedUnits.Contains(targeted.Index)){
						targeted = units[Random.Range(0,units.Count)]; 
					}
				}
				
				while(units.Count > s_flyingUnits.Count && s_flyingUnits.Contains(targeted.Index)){
					targeted = units[Random.Range(0,units.Count)]; 
				}
				
				
				s_targetedUnits.Add(targeted.Index); 
				
				m_targetPosition = targeted.Position; 
				// The unit jumps to the target but keeps its height offset, so it falls onto it.
				if(!m_isMercenary) unit.Position = m_targetPosition; 
				
				unit.DrawingOffset = new Vector3(0,unit.DrawingOffset.y,0);
				m_shadow = GameObjectExtension.Instantiate("ShadowCircle", m_targetPosition, Quaternion.Euler(30,45,0));
				m_shadow.GetComponent<TweenAlpha>().enabled = true; 
				m_shadow.GetComponent<TweenScale>().enabled = true; 
				
				m_state = State.GoingDown;
				AudioController.Play("Fight_Veh_SlagTrap_SoldierLanding");
				m_timer = 0f;
			}
			
		break;
		case State.GoingDown:
			
			if(!m_onground)
			{
				
				
				if(unit.DrawingOffset.y > HeightExplosion)
				{
					// Falls at 150 units per second and is clamped to HeightExplosion, landing on
					// the following frame.
					unit.DrawingOffset -= Vector3.up * Time.deltaTime * 150f;
					if(unit.DrawingOffset.y < HeightExplosion) unit.DrawingOffset = new Vector3(0,HeightExplosion,0); 
					
				}
				else // ba chocar contra el piso
				{
					m_onground = true;
					
					DoDamage(unit);
					
					return false; 
				}
			}
			
			
			
			
		break;
		}
		return true;
	}
	
	private void DoDamage(Unit selfUnit){
		List<Squad> squads = SoldiersManager.Instance.GetSquads(0); 
		
		int deaths = 0; 
		int aliveUnits = 0; 
		
		
		foreach(Squad s in squads){
			foreach(Unit u in s.Units){
				if(u.Index == selfUnit.Index){
				continue; 
			}
				
				aliveUnits++; 
				if(IsUnderUnit(selfUnit,u.Position)){
					u.Hit(u.Life+1);
					if(u.IsDead) deaths++; 
				}
			}
		}
		
		// The thrown unit is hit as well; if it survives, it is freed and put back at its landing
		// position by Dispose.
		selfUnit.Hit(selfUnit.Life + 1); 
		
		if(selfUnit.IsDead){
			deaths++; 
		}else{
			selfUnit.IsParalyzed = false; 
			m_unit.Rotation = 0; 
			m_unit.UpdateRotation = true; 
			Dispose(); 
		}
	}
	
	private bool IsUnderUnit(Unit unit, Vector3 position){
		Vector3 pos = new Vector3(position.x - unit.Position.x, 0, position.z - unit.Position.z); 
		
		// 2.25 is 1.5 squared, so the crush radius is 1.5 in the horizontal plane.
		if(pos.sqrMagnitude < 2.25f) return true; 
		return false; 
	}
}
