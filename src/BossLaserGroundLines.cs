/*
 * Keeps a burn trail behind a laser sweep. BossLaserBeam calls AddPoint each attack frame, storing
 * points 0.5 units apart with interpolated spawn times. Update ages the trail and calls
 * CreateLine, which builds a Vectrosity line once two points exist and then defers to UpdateLine.
 * UpdateLine refreshes points and colors at most every 0.05 s and destroys the object 5 s after
 * the newest point. LateUpdate draws the line.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class BossLaserGroundLines : MonoBehaviour
{
    public Material lineMaterial;

    /// <summary>
    /// Seconds since this trail was created; spawn times use the same clock.
    /// </summary>
    private float m_lifeTime;

    private List<Vector3> m_points;
    private List<float> m_pointSpawnTime;
    private VectorLine m_line;
    private float m_redrawTimer;

    /// <summary>
    /// Without any earlier AddPoint, the first call only allocates the lists. A line needs at least
    /// two points, for one color segment.
    /// </summary>
    void CreateLine()
    {
        if (m_points == null)
        {
            m_points = new List<Vector3>();
            m_pointSpawnTime = new List<float>();
            return;
        }

        if (m_points.Count < 2)
            return;

        if (m_line == null)
        {
            Color[] colors = new Color[m_points.Count - 1];
      
            m_line = new VectorLine("beamGround", m_points.ToArray(), colors, lineMaterial, 1.2f, LineType.Continuous);
        }
        else
            UpdateLine();
    }


    private int m_lastPointCount = -1;

    /// <summary>
    /// Runs at most every 0.05 s; AddPoint sets the timer negative to force the next call through.
    /// </summary>
    void UpdateLine()
    {
        m_redrawTimer -= Time.deltaTime;
        if (m_redrawTimer > 0f)
            return;

        m_redrawTimer = 0.05f;
        if (m_lastPointCount != m_points.Count)
        {
            m_line.Resize(m_points.Count);
            m_line.points3 = m_points.ToArray();
        }


        Color[] colors = new Color[m_line.points3.Length - 1];

        for (int id = 0; id < m_line.points3.Length; id++)
        {
            float alphaByLength = 1f;
            if (id < colors.Length)
            {
                float alphaByFadeInTime = 2f;
                // With a as the newest point's age, 0.7 - (2a - 2) holds 0.7 until a = 1 s and
                // falls to 0 at a = 1.35 s, fading the whole trail once points stop arriving.
                float curAlphaByFadeInTime = Mathf.Clamp(0.7f - ((m_lifeTime - m_pointSpawnTime[m_line.points3.Length-1]) * alphaByFadeInTime - 2f), 0f, 0.7f);
 
                float alphaByGrowthOnSpawn = 1f;
                // The first 10 segments ramp in from 0 to 0.9. On lines of more than 10 points,
                // segments near the newest end ramp down, e.g. segment 25 of 30 points gets 0.5.
                if (id < 10)
                    alphaByGrowthOnSpawn = id / 10f;
                if (m_line.points3.Length > 10 && id > m_line.points3.Length - 10)
                    alphaByGrowthOnSpawn = (m_line.points3.Length - id) / 10f;

                alphaByLength = Mathf.Min(curAlphaByFadeInTime, alphaByGrowthOnSpawn);

                float fadeOutSpeed = 1.2f;
                // Each segment's color goes from (1, 71/255, 0) at spawn to black after about 0.83
                // s (1 / 1.2).
                float fadeOut = Mathf.Clamp01(1 - (m_lifeTime - m_pointSpawnTime[id]) * fadeOutSpeed);
                colors[id] = new Color(fadeOut, 71f * fadeOut / 255f, 0, alphaByLength);
            }
        }

        if (m_lifeTime - m_pointSpawnTime[m_line.points3.Length - 1] > 5f)
        {
            VectorLine.Destroy(ref m_line);
            Destroy(gameObject);
        }
        else
        {
            m_line.SetColors(colors);
        }
    }

    void LateUpdate()
    {
        if (m_line == null)
            return;
        
        m_line.active = true;
        m_line.Draw3DFlat(0.3f);
    }

 

    void Update()
    {
        m_lifeTime += Time.deltaTime;
        CreateLine();
    }

    /// <summary>
    /// The first point is stored as is. A point more than 0.5 units away is reached by adding
    /// points every 0.5 units, with spawn times interpolated toward now. The leftover is not
    /// stored: a 1.2-unit move adds points at 0.5 and 1.0, and the next call measures from 1.0.
    /// </summary>
    public void AddPoint(Vector3 point)
    {
        if (m_points == null)
        {
            m_points = new List<Vector3>();
            m_pointSpawnTime = new List<float>();
        }

        if (m_points.Count == 0)
        {
            m_points.Add(point);
            m_pointSpawnTime.Add(m_lifeTime);
        }

        float elementDistance = .5f;
        if (m_points.Count > 0)
        {
            if ((m_points[m_points.Count - 1] - point).magnitude > elementDistance)
            {
                float distance = (m_points[m_points.Count - 1] - point).magnitude;

                float totalDistanceBackup = distance;
                while (distance > elementDistance)
                {
                    distance -= elementDistance;
                    Vector3 newPoint = m_points[m_points.Count - 1] + (point - m_points[m_points.Count - 1]).normalized * elementDistance;
                    float newPointTime = m_pointSpawnTime[m_points.Count - 1] + (m_lifeTime - m_pointSpawnTime[m_points.Count - 1]) * (elementDistance / totalDistanceBackup);
                    m_points.Add(newPoint);
                    m_pointSpawnTime.Add(newPointTime);
                }
                m_redrawTimer = -1f;
            }
        }
    }
}
