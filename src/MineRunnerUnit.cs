using UnityEngine;

public class MineRunnerUnit : Unit
{
    #region Metodos Unit

    public override void Initialize()
    {
        base.Initialize();
        m_monobehavior = GameObject.GetComponent<MineRunnerMonobehavior>();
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
