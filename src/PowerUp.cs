using UnityEngine;

/// <summary>
/// A power-up dropped by a combo: touching it (ClickMedal) starts the power-up of the player's tree that comes next.
/// Left alone, it goes away after its time.
/// </summary>
public class PowerUp : MonoBehaviour
{
    public float TimeAlive = 8f;

    [HideInInspector]
    public bool NoRandom;

    private bool m_clicked;

    void Update()
    {
        TimeAlive -= Time.deltaTime;
        if (TimeAlive < 0f && !m_clicked)
        {
            PowerUpsManager.Instance.DroppedPowerUp = false;
            Destroy(gameObject);
        }
    }

    public void ClickMedal()
    {
        if (m_clicked)
            return;
        m_clicked = true;

        PowerUpsManager manager = PowerUpsManager.Instance;
        PowerUpsManager.PowerUpsType type = manager.PowerUpsTreeRef.GetCurrentPowerUpType();
        if (!NoRandom)
            manager.PowerUpsTreeRef.SwitchToNextPowerUp();

        manager.CurrentPowerInfo = manager.GetPowerUpInfos(type);
        manager.DroppedPowerUp = false;
        manager.PowerUpConsumption(type, manager.CurrentPowerInfo.Durability + manager.PowerUpsAddDuration, type, true);

        AudioController.Play("Misc_Special_PowerUp_Start");
        Destroy(gameObject);
    }
}
