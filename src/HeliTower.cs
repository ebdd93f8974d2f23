using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hive of the helicopters (Ruche): it sends its helicopters in a line along an attack curve that loops from the hive
/// around the player's squad and back; they bomb the squad on the way and reload at the hive.
/// </summary>
public class HeliTower : MonoBehaviour
{
    private const float CurveStep = 3f;

    public int HelicopterCount = 3;
    public float HighPositionReloading = 8f;
    public float DelayBetweenHelicoptersReloading = 0.3f;
    public float PercentFirstCorner = 0.25f;
    public float PercentTargetPlayerOnCurve = 0.5f;
    public float CurveWidth = 10f;

    [HideInInspector]
    public Squad Squad;
    [HideInInspector]
    public List<HeliPigment> Helicopters = new List<HeliPigment>();
    [HideInInspector]
    public HeliPigment FirstHelicopter;
    [HideInInspector]
    public HeliPigment LastHelicopter;
    [HideInInspector]
    public bool ReloadingTime;
    [HideInInspector]
    public bool StartShoot;
    [HideInInspector]
    public bool WaveAttacked;
    [HideInInspector]
    public bool ComeBack;
    [HideInInspector]
    public bool OnScreen;
    [HideInInspector]
    public Vector3 ShootDirection;
    [HideInInspector]
    public float SpaceBetweenHelicoptersCoefficient = 1f;

    private Vector3 m_target;
    private Vector3[] m_curve = new Vector3[5];
    private float[] m_segmentLengths = new float[4];

    public Vector3 Position
    {
        get { return transform.position; }
    }

    public Vector3 ReloadingPosition
    {
        get { return transform.position; }
    }

    void Start()
    {
        UpdateTarget();
        MacroItemInformation tile = GetComponent<MacroItemInformation>();
        for (int i = 0; i < HelicopterCount; i++)
        {
            Squad squad = HeliPigment.Create(Position + new Vector3(-2f * i, 0f, -2f * i));
            ((HeliPigment)squad.FirstUnit).SetRuche(this);
            if (tile != null)
                squad.MacroItemInformations.MacroTileIndex = tile.MacroTileIndex;
            if (Squad == null)
                Squad = squad;
        }
    }

    void Update()
    {
        OnScreen = Helicopters.Exists(helicopter => helicopter.IsOnScreen());
        ComeBack = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer).Count == 0;
    }

    public int AddHelicopter(HeliPigment helicopter)
    {
        if (Helicopters.Count == 0)
            AudioController.Play("Fol_Veh_Hive_Fly_Lp");

        Helicopters.Add(helicopter);
        if (FirstHelicopter == null)
        {
            FirstHelicopter = helicopter;
            helicopter.IsFirst = true;
        }
        else
        {
            LastHelicopter.Son = helicopter;
            LastHelicopter.IsLast = false;
            helicopter.Parent = LastHelicopter;
        }

        LastHelicopter = helicopter;
        helicopter.IsLast = true;
        return Helicopters.Count - 1;
    }

    public void CheckLoopSound(HeliPigment helicopter)
    {
        if (Helicopters.Count == 0)
            AudioController.Stop("Fol_Veh_Hive_Fly_Lp");
    }

    /// <summary>
    /// Aims the next wave at the player's squad.
    /// </summary>
    public void UpdateTarget()
    {
        List<Squad> squads = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
        m_target = squads.Count > 0 ? squads[0].CenterOfMass : Position;
        m_target.y = 0;
    }

    public Vector3 GetTargetPosition()
    {
        return m_target;
    }

    /// <summary>
    /// The attack curve, four legs of a quarter each: from the hive to its first corner, CurveWidth before the target, on
    /// straight over the target (the helicopters drop their bombs ahead of them there), to its side and back to the hive.
    /// </summary>
    public void UpdatePath()
    {
        Vector3 start = new Vector3(Position.x, 0f, Position.z);
        Vector3 direction = m_target - start;
        if (direction.sqrMagnitude < 0.01f)
            direction = Vector3.forward;
        Vector3 side = new Vector3(-direction.z, 0f, direction.x).normalized * CurveWidth;

        m_curve[0] = start;
        m_curve[1] = m_target - direction.normalized * Mathf.Min(CurveWidth, direction.magnitude);
        m_curve[2] = m_target;
        m_curve[3] = m_target + side;
        m_curve[4] = start;
        for (int i = 0; i < 4; i++)
            m_segmentLengths[i] = Mathf.Max((m_curve[i + 1] - m_curve[i]).magnitude, 1f);
    }

    public Vector3 GetCurvePosition(HeliPigment helicopter, float offset)
    {
        return EvaluateCurve(Mathf.Clamp01(helicopter.CurvePercent + offset));
    }

    /// <summary>
    /// The leading helicopter reached its point of the curve: its point moves on, except at the hive, where it waits for its new
    /// bomb and to climb back to its height.
    /// </summary>
    public void IncrementCurvePercent(HeliPigment helicopter)
    {
        if (helicopter.CurvePercent <= 0f && (helicopter.BombLaunched || helicopter.FlyingObject.localPosition.y < HighPositionReloading - 0.5f))
            return;
        helicopter.CurvePercent = Mathf.Min(1f, helicopter.CurvePercent + CurveStep / (4f * m_segmentLengths[Segment(helicopter.CurvePercent)]));
    }

    public void StartAttacking()
    {
        WaveAttacked = false;
        StartShoot = false;
        UpdatePath();
    }

    public void EndAttacking()
    {
        WaveAttacked = true;
    }

    public void StartReloading()
    {
        StartShoot = false;
        SpaceBetweenHelicoptersCoefficient = 1f;
    }

    private int Segment(float t)
    {
        return Mathf.Min((int)(t * 4f), 3);
    }

    private Vector3 EvaluateCurve(float t)
    {
        int segment = Segment(t);
        return Vector3.Lerp(m_curve[segment], m_curve[segment + 1], t * 4f - segment);
    }
}
