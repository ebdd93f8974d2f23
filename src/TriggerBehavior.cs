/*
 * Tracks squads whose colliders enter or leave this trigger. Each frame it finds living units
 * whose 2-unit sphere on the Triggerable layer touches this collider. By default, the first such
 * unit runs Execute once and disables the trigger; subclasses that set ManualExecute get the units
 * in m_unitsInTrigger instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerBehavior : MonoBehaviour, IScriptOwner {

	#region Attributes
	bool m_enabled = false;
	
	private List<Squad> m_squadsInTrigger;
	protected List<Unit> m_unitsInTrigger;

	public bool Enabled = true;
	bool IScriptOwner.Enabled
	{
		get
		{
			return Enabled;
		}
		set
		{
			Enabled = value;
		}
	}
	
	protected virtual bool AcceptEnemies
	{
		get
		{
			return false;
		}
	}

	protected virtual bool ManualExecute
	{
		get
		{
			return false;
		}
	}


	public bool Paused 	{ get; set; }
	public bool Resume 	{ get; set; }
	#endregion
	
	#region Unity Methods
	private void Awake()
	{
		// The renderer is hidden, so the trigger volume stays invisible in play.
		if(renderer != null)
			renderer.enabled = false;

		
		m_squadsInTrigger = new List<Squad>();
		m_unitsInTrigger = new List<Unit>();
	}
	
	private void OnTriggerEnter(Collider other)
	{
		SquadCollider squadCollider = other.GetComponent<SquadCollider>();
		if(squadCollider == null)
			return ;
		
		// Add does not check for duplicates, and Remove on exit removes a single occurrence.
		m_squadsInTrigger.Add(squadCollider.Squad);
	}
	
	private void OnTriggerExit(Collider other)
	{
		SquadCollider squadCollider = other.GetComponent<SquadCollider>();
		if(squadCollider == null)
			return ;
		
		m_squadsInTrigger.Remove(squadCollider.Squad);
	}
	
	protected void Update()
	{
		if(!Enabled)
			return ;
		
		m_unitsInTrigger.Clear();
		
		for (int i = 0; i < m_squadsInTrigger.Count; i++)
		{
			Squad squad = m_squadsInTrigger[i];
			
			// Unless a subclass accepts enemies, only team 0 squads can set off the trigger.
			if(!AcceptEnemies && squad.Team != 0)
				continue;
			
			for (int j = 0; j < squad.Units.Count; j++)
			{
				Unit unit = squad.Units[j];
				if(unit.IsDead)
					continue;

				// A unit counts only if this object's own collider is among the overlaps.
				Collider[] hitColliders = Physics.OverlapSphere(unit.Position, 2f, 1 << LayerMask.NameToLayer("Triggerable"));
				
				foreach(Collider collider in hitColliders)
				{
					if(collider == this.collider)
					{
						if(!ManualExecute)
						{
							Execute();
							return ;
						}
						
						m_unitsInTrigger.Add(unit);
					}
				}
			}
		}
	}

	protected void Execute()
	{
		ScriptBehavior scriptBehavior = GetComponent<ScriptBehavior>();
		if(scriptBehavior != null)
		{
			scriptBehavior.Execute(this);
		}
		
		// Sent to every component on this GameObject; having no receiver is allowed.
		gameObject.SendMessage("ExecuteTrigger", SendMessageOptions.DontRequireReceiver);
		
		if(!ManualExecute)
			Enabled = false;
	}
	#endregion
}
