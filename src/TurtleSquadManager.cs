/*
 * Keeps every turtle squad in a queue ordered by distance to the player. About once per second it
 * re-sorts the registered squads by the squared distance between each squad's first unit and the
 * player's first unit. The nearest squad leads with full speed, and each following squad is set to
 * follow the one ahead of it at half that squad's speed factor. Re-sorting waits while the leading
 * squad has its doors open, so the queue keeps its order during that time.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurtleSquadManager : MonoBehaviour
{
    private static TurtleSquadManager s_instance;

    private float m_timeToCheck;

    private List<TurtleSquad> m_squads = new List<TurtleSquad>();

    private List<TurtleSquad> m_sortedSquads = new List<TurtleSquad>();

    public static TurtleSquadManager Instance
    {
        get
        {
            // Created on first access on a new GameObject; OnDestroy clears the reference so that
            // a later access builds a fresh one.
            if (s_instance == null)
            {
                var go = new GameObject("TurtleSquadManager");
                s_instance = go.AddComponent<TurtleSquadManager>();
            }

            return s_instance;
        }
    }

    private class TurtleSquadComparer : IComparer<TurtleSquad>
    {
        public int Compare(TurtleSquad x, TurtleSquad y)
        {
            // Orders squads by ascending squared distance, so the nearest comes first.
            return x.DistanceToPlayer.CompareTo(y.DistanceToPlayer);
        }
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    public void AddSquad(TurtleSquad squad)
    {
        m_squads.Add(squad);
    }

    public void Update()
    {
        m_timeToCheck -= Time.deltaTime;

        if (m_timeToCheck > 0)
            return;

        // The timer is not reset here, so this check runs again every frame until the leader
        // closes its doors.
        if (m_sortedSquads.Count > 0
            && m_sortedSquads[0].State == TurtleSquad.TurtleSquadState.DoorOpen)
        {
            return;
        }

        SortTurtleSquad();
        m_timeToCheck = 1;
    }

    private void SortTurtleSquad()
    {
        Squad playerSquad = SoldiersManager.Instance.GetSquad(0, 0);

        m_sortedSquads.Clear();

        foreach (TurtleSquad squad in m_squads)
        {
            // Squads that are destroyed or have no first unit are skipped; they stay registered
            // but are left out of the queue.
            if (squad != null && squad.Squad.FirstUnit != null && playerSquad != null)
            {
                float distanceToPlayer = (squad.Squad.FirstUnit.Position - playerSquad.FirstUnit.Position).sqrMagnitude;
                squad.DistanceToPlayer = distanceToPlayer;

                m_sortedSquads.Add(squad);
            }
        }

        m_sortedSquads.Sort(new TurtleSquadComparer());

        if (m_sortedSquads.Count > 0)
        {
            m_sortedSquads[0].SquadToFollow = null;
            m_sortedSquads[0].FollowSpeedFactor = 1;
        }

        for (int i = 1; i < m_sortedSquads.Count; ++i)
        {
            m_sortedSquads[i].SquadToFollow = m_sortedSquads[i - 1];
            // The factor halves at each step: 1, 0.5, 0.25 and so on down the queue.
            m_sortedSquads[i].FollowSpeedFactor = m_sortedSquads[i - 1].FollowSpeedFactor / 2;
        }
    }
}
