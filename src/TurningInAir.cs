using UnityEngine;

/// <summary>
/// A helicopter that spins out of control: its destination runs round a circle about a centre.
/// </summary>
public class TurningInAir
{
    public Vector3 CenterPosition;
    public float Radius = HeliPigment.CircleRadius;
    public float TimePerCircle = HeliPigment.TimePerCircle;

    private HeliPigment m_helicopter;
    private float m_angle;

    public TurningInAir(HeliPigment helicopter, HeliTower tower, HeliPigmentMonoBehavior settings)
    {
        m_helicopter = helicopter;
    }

    public void Reset()
    {
        m_angle = 0f;
        Radius = HeliPigment.CircleRadius;
        TimePerCircle = HeliPigment.TimePerCircle;
    }

    public void UpdateInternal()
    {
        m_angle += Time.deltaTime * Mathf.PI * 2f / TimePerCircle;
        m_helicopter.Destination = CenterPosition + new Vector3(Mathf.Cos(m_angle), 0f, Mathf.Sin(m_angle)) * Radius;
    }
}
