/*
 * Drives a mine's blinking sprite: Awake picks one of four texture pairs from the attacked
 * player's tech level, and the Animation coroutine alternates that pair's On and Off texture every
 * m_timer seconds while the component stays enabled. ExecuteTrigger shortens the interval to 0.07
 * seconds and starts blinking; DestroyTrap turns off the collider and runs a BurstAction on the
 * attached ScriptBehavior.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MineFieldBehavior : MonoBehaviour, ITrapDestroyabe {
	
	public List<string> TexturesOn;
	public List<string> TexturesOff;
	public float? ForceBurstArea;
	public float? ForceBurstTimer;
	
	private exSprite m_sprite;
	private int m_textureIndex;
	private float m_timer = 0.9f;
	
	// Use this for initialization
	void Awake () 
	{
		m_sprite = GetComponentInChildren<exSprite>();
		
		int level = 0;
		if(LevelAttack.PlayerToAttack != null) level = LevelAttack.PlayerToAttack.TechTreeBranchLevel("id0");
		SetLevel(level);
	}
	
	public void ForceLevel(int level)
	{
		SetLevel(level);
		// Level 4 and up doubles the sphere radius with area 2 and timer 0, levels 2 and 3 give
		// timer 0.5, levels 0 and 1 give timer 1; negative levels leave both null.
		if( level >= 4 )
		{
			ForceBurstArea = 2f;
			ForceBurstTimer = 0f;
			(this.collider as SphereCollider).radius *= 2f;
		}
		else if( level >= 2 )
		{
			ForceBurstArea = 1f;
			ForceBurstTimer = 0.5f;
		}
		else if( level >= 0 )
		{
			ForceBurstArea = 1f;
			ForceBurstTimer = 1f;
		}
	}
	
	private void SetLevel(int level)
	{
		// Levels 0 and 1 share index 0 and everything from 4 up uses 3, so TexturesOn and
		// TexturesOff need four entries.
		if( level == 2)
			m_textureIndex = 1;
		else if( level == 3)
			m_textureIndex = 2;
		else if( level >= 4)
			m_textureIndex = 3;
		else
			m_textureIndex = 0;
			
		SetTextureOn();
	}
	
	private IEnumerator Animation()
	{
		while(this.enabled)
		{
			SetTextureOn(); 
			yield return new WaitForSeconds(m_timer);
			SetTextureOff(); 
			yield return new WaitForSeconds(m_timer);
		}
	}
	
	
	private void SetTextureOn(){
		
		// A name missing from the atlas returns -1 and leaves the current sprite.
		int id = m_sprite.atlas.GetIndexByName(TexturesOn[m_textureIndex]);
		if(id != -1){
			m_sprite.SetSprite(m_sprite.atlas, id); 
		}
	}
	
	private void SetTextureOff(){
		int id = m_sprite.atlas.GetIndexByName(TexturesOff[m_textureIndex]);
		if(id != -1){
			m_sprite.SetSprite(m_sprite.atlas, id); 
		}
	}
	
	
	
	
	private void ExecuteTrigger(){
		m_timer = 0.07f; 
		StartCoroutine(Animation());
		
		CallBurst(); 
	}
	
	public void CallBurst(){
		DailyQuestSingleton.Instance.PushDailyQuest("M1025",1);
	}
	
	public void Disable(){
		
		enabled = false; 
		SetTextureOff(); 
	}
	
	public void Enable(){
		
		enabled = true; 
		SetTextureOn(); 
	}
	
	public void DestroyTrap(){
		collider.enabled = false; 
		BurstAction burst = new BurstAction(1000,25,true,true); 
		CallBurst(); 
		burst.Execute(GetComponent<ScriptBehavior>()); 
	}
	
	public Vector3 GetTargetPoint(){
		return transform.position; 
	}
}
