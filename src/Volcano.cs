/*
 * Animates this object's child sprites as falling lava particles and switches a looping ambiance
 * sound on and off. Awake keeps the object only for the LavaMicro transition, records each child's
 * transform, sprite and position, and staggers per-particle timers. Each frame Update triggers
 * random wind gusts, eases wind speed toward the gust target, advances particle timers at three
 * times real time, and periodically picks a set of particle indexes to hold. A particle's timer
 * runs a cycle from 0 to 2π that sets its position and alpha; when the cycle ends, the particle
 * respawns near a stored spawn point. All arrays are indexed by child order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Volcano : MonoBehaviour
{
    public static Volcano Instance;

    private float m_windSpeedTarget;
    private float m_nextWind;
    private float m_nextWindEnd;
    private float m_windTimer;
    private float m_offsetX;
    /// <summary>
    /// Starting value that Update eases toward m_windSpeedTarget, which is 0 until the first gust.
    /// </summary>
    private float m_windSpeed = 100.25f;

    private float[] m_timers;
    private int m_totalParticleCount;

    private Vector3[] m_randomPosition;

    private int m_positionIndex;

    private List<int> m_disabledParticleIndexes;
    /// <summary>
    /// Starts negative, so the first pick of held particles happens about three seconds after the
    /// scene starts.
    /// </summary>
    private float m_particleCountTimer = -3;

    private Transform[] m_particleTransforms;
    private UISprite[] m_particleSprites;

    private Vector3[] m_initialPositions;

    bool m_playingAmbiance;

    public const  int WidthParticleCount = 6;
    public const  int HeightParticleCount =3;
    public const  float SpaceWidthCoeff = 0.175f * 1000;
    public const  float SpaceHeightCoeff = 0.04f * 1000;
    public const  float RandomRangitudeX = 0.06f * 1000;
    public const  float RandomRangitudeY = 0.06f * 1000;

    public const  float TimeOffsetPerParticle = 0.45f;
    public const  float FallingSpeed = 0.75f;
    public const  float MoveSpeed = 0.05f * 1000;
    public const  float WindDuration = 2;
    public const  float WindAmplitude = 0.1f * 1000;
    /// <summary>
    /// Alpha rises until the timer reaches MiddleLowAlpha, stays at 1 until MiddleHighAlpha, then
    /// falls. 2π minus MiddleHighAlpha equals MiddleLowAlpha, so the fade ends at exactly 0 at the
    /// end of the cycle.
    /// </summary>
    public const  float MiddleLowAlpha = 2.5132742f;
    public const  float MiddleHighAlpha = 3.7699115f;

    public void StopLava()
    {
        AudioController.Stop("Amb_Volcano_Lp");
        gameObject.SetActive(false);
    }

    public void UpdateLavaAmbiance(int totalLavasVisible)
    {
        // The sound changes only on transitions, so repeated calls while lava stays visible do not
        // restart it.
        if (!m_playingAmbiance && totalLavasVisible > 0)
        {
            AudioController.Play("Amb_Volcano_Lp");
            m_playingAmbiance = true;
        }
        else if (m_playingAmbiance && totalLavasVisible <= 0)
        {
            AudioController.Stop("Amb_Volcano_Lp");
            m_playingAmbiance = false;
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    void Awake()
    {
        // Other transitions destroy this object and return before any setup, leaving Instance
        // unchanged.
        if (CommonLoader.Instance.TransitionType != CameraFade.AnimationType.LavaMicro)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // The particle count is fixed here; children added later are not animated.
        m_totalParticleCount = transform.childCount;
        m_randomPosition = new Vector3[m_totalParticleCount];
        m_initialPositions = new Vector3[m_totalParticleCount];
        m_particleTransforms = new Transform[m_totalParticleCount];
        m_particleSprites = new UISprite[m_totalParticleCount];
        // store the spawn point
        for (int i = 0; i < this.transform.childCount; ++i)
        {
            Transform child = this.transform.GetChild(i);
            // m_randomPosition keeps the original spawn points, while m_initialPositions is each
            // cycle's origin and is overwritten on respawn.
            m_randomPosition[i] = child.localPosition;
            m_particleTransforms[i] = child;
            m_particleSprites[i] = child.GetComponent<UISprite>();
            m_initialPositions[i] = child.localPosition;
        }

        //init timers
        m_timers = new float[m_totalParticleCount];
        for (int i = 0; i < m_totalParticleCount; ++i)
        {
            // Staggers the starts: particle 3 begins 3 × 0.45 = 1.35 into its cycle.
            m_timers[i] = i * TimeOffsetPerParticle;
        }

        m_disabledParticleIndexes = new List<int>();
    }

    void Update()
    {
        m_windTimer += Time.deltaTime;
        UpdateWind();


        // Moves a small fraction of the way toward the target each frame, so gusts ramp up and die
        // down instead of jumping.
        m_windSpeed = Mathf.Lerp(m_windSpeed, m_windSpeedTarget, Time.deltaTime*0.3f);

        // With timers at triple speed, a full 2π cycle lasts about 6.28 / 3 ≈ 2.09 seconds.
        float deltaTimer = Time.deltaTime*3;

        UpdateParticles(deltaTimer);

        m_particleCountTimer += Time.deltaTime;
        UpdateCount();
    }

    void UpdateCount()
    {
        // The wait before the next pick grows with the number held. Integer division gives 5 held
        // → 2 seconds, and 0 held → no wait.
        if (m_particleCountTimer > m_disabledParticleIndexes.Count / 2)
        {
            m_particleCountTimer = 0;

            // The square root biases the count toward small values. With 12 particles and a draw
            // of 0.25: (1 − 0.5) × 3 × 12 / 4 = 4.5, truncated to 4.
            int particleToBeShow = (int)((1.0f - Mathf.Sqrt(UnityEngine.Random.Range(0.0f, 1.0f))) * 3 * m_totalParticleCount / 4);
            int randomIndex = UnityEngine.Random.Range(0, particleToBeShow);
            m_disabledParticleIndexes = new List<int>();
            for (int i = 0; i < particleToBeShow; ++i)
            {
                // Redraws until an unused index comes up. Draws lie in 0 to particleToBeShow − 1,
                // exactly particleToBeShow values, so every pass finds one. A count of 0 leaves
                // the list empty.
                while (m_disabledParticleIndexes.Contains(randomIndex))
                {
                    randomIndex = UnityEngine.Random.Range(0, particleToBeShow);
                }

                m_disabledParticleIndexes.Add(randomIndex);
            }
        }
    }

    void UpdateWind()
    {
        // The timer counts from the last gust. The first frame always starts a gust, because
        // m_nextWind begins at 0.
        if (m_windTimer > m_nextWind)
        {
            m_nextWind = UnityEngine.Random.Range(2f, 6f);
            m_nextWindEnd = WindDuration;
            m_windTimer = 0;

            // Even odds for the direction. Respawn points shift opposite to the drift, so
            // particles start upwind and blow across.
            if (UnityEngine.Random.Range(0f, 2f) > 1)
            {
                m_offsetX = -WindAmplitude;
                m_windSpeedTarget = WindAmplitude;
            }
            else
            {
                m_offsetX = WindAmplitude;
                m_windSpeedTarget = -WindAmplitude;
            }
        }
        else if (m_windTimer > m_nextWindEnd)
        {
            // The gust ends after WindDuration seconds. Because the next gust is at least 2
            // seconds away, this branch is always reached first. Wind speed then eases back to
            // zero.
            m_offsetX = 0;
            m_windSpeedTarget = 0;
        }
    }

    void UpdateParticles(float delta)
    {
        for (int i = 0; i < m_totalParticleCount; ++i)
        {
            m_timers[i] += delta;

            // A held particle that has finished its cycle has the added time undone and is not
            // redrawn, so it stays frozen in its final, fully faded pose.
            if (m_disabledParticleIndexes.Contains(i) && m_timers[i] > 2 * Mathf.PI)
            {
                m_timers[i] -= delta;
            }
            else
            {
                // Particle i waits an extra i × 0.45 past 2π before respawning; particle 2 waits
                // until 2π + 0.9. Meanwhile UpdateParticle clamps it to the invisible end pose.
                if (m_timers[i] > 2 * Mathf.PI + TimeOffsetPerParticle * i)
                {
                    // Spawn points are used round-robin through m_positionIndex, not per particle,
                    // with random jitter of up to ±60 and the gust offset on x.
                    m_initialPositions[i] = m_randomPosition[m_positionIndex++] + new Vector3(UnityEngine.Random.Range(-RandomRangitudeX, RandomRangitudeX) + m_offsetX, UnityEngine.Random.Range(-RandomRangitudeY, RandomRangitudeY), 0);

                    if (m_positionIndex >= m_totalParticleCount)
                    {
                        m_positionIndex %= m_totalParticleCount;
                    }

                    m_timers[i] = 0;
                }

                UpdateParticle(i, m_timers[i]);
            }
        }
    }

    float GetParticleX(int particleChildIndex, float timer)
    {
        // x = origin + a sway of sin(timer) × 50 + drift of timer × current wind speed.
        return m_initialPositions[particleChildIndex].x + Mathf.Sin(timer)*MoveSpeed + timer*m_windSpeed;
    }

    float GetParticleY(int particleChildIndex, float timer)
    {
        // y falls linearly at 0.75 × 50 = 37.5 units per timer unit, about 235.6 over a full
        // cycle.
        return m_initialPositions[particleChildIndex].y - FallingSpeed*timer*MoveSpeed;
    }

    float UpdateParticleAlpha(int particleChildIndex, float timer)
    {
        // Example: timer 1.2566 gives alpha 0.5 on the way up; any timer between the two
        // thresholds gives 1.
        timer %= 2 * Mathf.PI;
        float currentAlpha = 1.0f;
        if (timer < MiddleLowAlpha)
        {
            currentAlpha = (timer / MiddleLowAlpha);
        }
        else if (timer > MiddleHighAlpha)
        {
            currentAlpha = (1.0f - (timer - MiddleHighAlpha) / MiddleLowAlpha);
        }
        return currentAlpha;
    }

    void UpdateParticle(int particleChildIndex, float timer)
    {
        // The clamp keeps a particle that is waiting past 2π at its last, transparent pose.
        timer = Mathf.Min(timer, 2 * Mathf.PI);

        m_particleSprites[particleChildIndex].alpha = (UpdateParticleAlpha(particleChildIndex, timer));
        m_particleTransforms[particleChildIndex].localPosition =
            new Vector3(GetParticleX(particleChildIndex, timer),
                        GetParticleY(particleChildIndex, timer),
                        0);
    }
}
