using UnityEngine;

/// <summary>
/// How a helicopter flies: its flying part bobs at its flying height and sways from side to side; a hit or a launch
/// throws it up, and it comes back to its height.
/// </summary>
public class Flying
{
    public Transform FlyingParent;
    public int ChangeSide = 1;

    private HeliPigment m_helicopter;
    private HeliPigmentMonoBehavior m_settings;
    private float m_timer;
    private float m_extraHeight;
    private float m_appliedOffset;

    public Flying(HeliPigment helicopter, HeliTower tower, HeliPigmentMonoBehavior settings)
    {
        m_helicopter = helicopter;
        m_settings = settings;
    }

    /// <summary>
    /// Adds the bob and the extra height to the flying part (stopMove keeps it from bobbing, while attacking); the sway goes on.
    /// </summary>
    public void UpdateInternal(bool stopMove)
    {
        m_timer += Time.deltaTime;
        m_extraHeight = Mathf.MoveTowards(m_extraHeight, 0f, m_settings.SpeedComingBackToHeight * Time.deltaTime);

        float offset = m_extraHeight;
        if (!stopMove)
            offset += Mathf.Sin(m_timer * m_settings.FlyingHeightVariationFrequency) * m_settings.RandomHeightAmplitude * 0.1f;
        FlyingParent.localPosition += Vector3.up * (offset - m_appliedOffset);
        m_appliedOffset = offset;

        float amplitude = m_settings.SelfRotationAmplitude + (m_helicopter.BombLaunched ? 0f : m_settings.BonusRotationAmplitudeLaunchingBomb);
        float sway = Mathf.Sin(m_timer * m_settings.SelfRotationSpeed * Mathf.PI * 2f) * amplitude * ChangeSide;
        FlyingParent.localRotation = Quaternion.Euler(0f, 0f, sway * 0.1f);
    }

    public void UpMove(float heightGain)
    {
        m_extraHeight += heightGain * 0.1f;
    }

    public void ResetRotation()
    {
        FlyingParent.localRotation = Quaternion.identity;
        m_timer = 0f;
    }

    public void BackToZero()
    {
        FlyingParent.localPosition -= Vector3.up * m_appliedOffset;
        m_appliedOffset = 0f;
        m_extraHeight = 0f;
        ResetRotation();
    }
}
