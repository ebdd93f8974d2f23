/*
 * Moves a unit that stays put until it has lived longer than its component's SpawnDelay, then each
 * frame walks in the horizontal plane toward its target squad's center of mass at the team soldier
 * speed. Initialize must run before UpdateInternal, which reads the component.
 */
using UnityEngine;

public class MineRunnerUnit : Unit
{
    #region Metodos Unit

    public override void Initialize()
    {
        base.Initialize();
        m_monobehavior = GameObject.GetComponent<MineRunnerMonobehavior>();
    }

    public override float Spacing { get { return 1f; } }

    public override float Radius { get { return 1f; } }

    public override bool HasDestination { get { return m_state == RunningBombState.RUNNING; } }

    /// <summary>
    /// m_lifeTime keeps counting, so a stopped runner past its delay starts running again on the
    /// next update.
    /// </summary>
    public override void Stop()
    {
        m_state = RunningBombState.GROUND;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();
        m_lifeTime += Time.deltaTime;
        if (m_state == RunningBombState.GROUND && m_lifeTime > m_monobehavior.SpawnDelay)
            m_state = RunningBombState.RUNNING;
        if (m_state != RunningBombState.RUNNING || stopMove || Squad.TargetSquad == null)
            return false;

        Vector3 direction = Squad.TargetSquad.CenterOfMass - Position;
        direction.y = 0;
        Position += direction.normalized * TeamInformation.SoldierSpeed * Time.deltaTime;
        return true;
    }

    #endregion

    private RunningBombState m_state;
    private float m_lifeTime;
    private MineRunnerMonobehavior m_monobehavior;

    private enum RunningBombState
    {
        GROUND,
        RUNNING
    }
}
