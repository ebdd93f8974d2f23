/*
 * Action node that, on every update, spawns a squad of team 0 with a leader in a quad formation of
 * m_quantity units at the position of the scene object named Start, then returns Success.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SpawnAllyAction : BehaviorNode
{
    /// <summary>
    /// Static, so all instances share it; every constructor call re-reads the Start object's
    /// position, and GameObject.Find returns null when Start is missing, making the constructor
    /// throw.
    /// </summary>
    private static Vector3 m_spawnPosition;
    private readonly int m_quantity;


    public SpawnAllyAction(int quantity)
    {
        m_quantity = quantity;

        m_spawnPosition = GameObject.Find("Start").transform.position;
    }


    #region implemented abstract members of BehaviorNode

    protected override NodeState UpdateInternal()
    {
        SoldiersManager.Instance.CreateASquadOf(null, 0, m_spawnPosition,
            FormationsManager.QuadFormation(m_quantity), alternativeIndex: 0, addLeader: true, nameLeader: string.Empty, latePresenceBuild: false,
            noSquadCollider: false, displayCross: true);

        return NodeState.Success;
    }
    #endregion

    protected override BehaviorNode CopyInternal()
    {
        var copy = new SpawnAllyAction(m_quantity);
        return copy;
    }
}
