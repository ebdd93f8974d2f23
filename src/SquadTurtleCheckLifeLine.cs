/*
 * Plain helper class, not a BehaviorNode, whose Update takes a squad and its living-unit list and
 * kills units one line at a time. While ForceKillUnits is false, it collects the dead but still
 * active units among the last NumberUnitPerLine entries. It sets ForceKillUnits once that count is
 * non-zero and the same in two calls in a row. It then kills those units, at most one per
 * DeathFrequency seconds. After a one-second pause, it switches the looping run sound by the
 * remaining unit count, or calls OnLineDeath.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class SquadTurtleCheckLifeLine
{

	public int NumberUnitPerLine = 2;
	public float DeathFrequency;
	private float m_startTimerDeathFrequency;
	private bool m_initTimerDeathFrequency;
	int m_lastUnitToKillCount;
	List<Unit> m_multipleUnitsToDie = new List<Unit>();

	private float m_timerAfterDeath;
	

	public SquadTurtleCheckLifeLine()
	{
		
	}

	public SquadTurtleCheckLifeLine(int numberUnitPerLine, float deathFrequency )
	{
		NumberUnitPerLine = numberUnitPerLine;
		DeathFrequency = deathFrequency;
	}

	public NodeState Update(Squad squad, List<Unit> unitsAlive )
	{
		m_timerAfterDeath -= Time.deltaTime;

		int count = 0;
		if (squad.ForceKillUnits == false)
		{
			m_multipleUnitsToDie.Clear();
			for (int i = unitsAlive.Count - 1; i >= 0; i--)
			{
				// Only the last NumberUnitPerLine entries count: with 10 units and the default of
				// 2, indices 9 and 8 are checked.
				if (i >= unitsAlive.Count - NumberUnitPerLine && unitsAlive[i].IsDead && unitsAlive[i].Inactive == false)
				{
					count++;
					m_multipleUnitsToDie.Add(unitsAlive[i]);
					continue;
				}
			}
	
			if (count == m_lastUnitToKillCount && count != 0)
			{
				squad.ForceKillUnits = true;
			}
			m_lastUnitToKillCount = count;
		}
		else
		{						
			if (m_multipleUnitsToDie.Count > 0)
			{
				float elapsedSinceDeath = Time.time - m_startTimerDeathFrequency;
				// The timer flag is recomputed on each call, so a kill happens once DeathFrequency
				// seconds have passed since m_startTimerDeathFrequency, which starts at 0.
				m_initTimerDeathFrequency = !(elapsedSinceDeath >= DeathFrequency);

				int rand = UnityEngine.Random.Range(0, m_multipleUnitsToDie.Count-1);
				Unit unit = m_multipleUnitsToDie[rand];

				if (unitsAlive.Contains(unit))
				{

					if (m_initTimerDeathFrequency == false)
					{
						squad.ForceKillUnits = true;
						unit.Invulnerable = false;
						unit.Kill(true);
						m_multipleUnitsToDie.Remove(unit);
						m_initTimerDeathFrequency = true;
						m_startTimerDeathFrequency = Time.time;
					}
				
					m_timerAfterDeath = 1f;

					return NodeState.Running;
				}
			}
			else
			{
				if (m_timerAfterDeath >= 0)
				{
					return NodeState.Running;
				}

				// Thresholds by remaining unit count: above 16 restarts the Run03 loop, 10 to 16
				// switches to Run02, 2 to 9 switches to Run01, and 1 or 0 stops Run01 and calls
				// OnLineDeath.
				if (unitsAlive.Count > 16)
				{
					AudioController.Stop("Fol_Veh_Turtle_Run03_Lp_Rnd");
					AudioController.Play("Fol_Veh_Turtle_Run03_Lp_Rnd");
				}
				else if (unitsAlive.Count > 9)
				{
					AudioController.Stop("Fol_Veh_Turtle_Run03_Lp_Rnd");
					AudioController.Stop("Fol_Veh_Turtle_Run02_Lp_Rnd");
					AudioController.Play("Fol_Veh_Turtle_Run02_Lp_Rnd");
				}
				else if (unitsAlive.Count > 1)
				{
					AudioController.Stop("Fol_Veh_Turtle_Run02_Lp_Rnd");
					AudioController.Stop("Fol_Veh_Turtle_Run01_Lp_Rnd");
					AudioController.Play("Fol_Veh_Turtle_Run01_Lp_Rnd");
				}
				else
				{
					AudioController.Stop("Fol_Veh_Turtle_Run01_Lp_Rnd");

					Turtle turtle = squad.FirstUnit as Turtle;
					if (turtle != null)
					{
						turtle.OnLineDeath();
					}
				}

			}

			squad.ForceKillUnits = false;
		}
		return NodeState.Success;
	}
}
