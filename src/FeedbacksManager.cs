/*
 * Keeps a sprite batch of death marks on the ground and fades each out over time. AddDeadMark
 * places a mark and records its lifetime; Update fades it in over the first 0.1 s and out over its
 * last second, then removes the sprite and its record. Initialize must run before marks are added.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class FeedbacksManager
{
    SpriteBatchInfos m_spriteBatchDeathMark;
    List<DeadMarkInfos> m_marks = new List<DeadMarkInfos>();

    public void Initialize()
    {
        m_spriteBatchDeathMark = SpriteManager.Instance.CreateSpriteBatch("DeadMark_Red");
    }

    public void Destroy()
    {
        m_spriteBatchDeathMark = null;
        m_marks = null;
    }

    public void Update()
    {
        // Walks backwards so RemoveAt doesn't skip the next mark.
        for (int itr = m_marks.Count - 1; itr >= 0; --itr)
        {
            float duration = m_marks[itr].Duration;
            m_marks[itr].Timer -= Time.deltaTime;

            float durationFading = duration - 0.1f;
            // In the first 0.1 s alpha climbs from about 0.9 to 1; a 5 s mark then stays opaque
            // until 1 s remains and fades linearly to 0.
            if (m_marks[itr].Timer > durationFading)
            {
                Color color = m_marks[itr].Sprite.color;
                color.a = 1.0f - (m_marks[itr].Timer - durationFading);
                m_marks[itr].Sprite.SetColor(color);
            }

            if (m_marks[itr].Timer < 1.0f)
            {
                if (m_marks[itr].Timer > 0.0f)
                {
                    Color color = m_marks[itr].Sprite.color;
                    color.a = m_marks[itr].Timer;
                    m_marks[itr].Sprite.SetColor(color);
                }

                if (m_marks[itr].Timer <= 0.0f)
                {
                    m_spriteBatchDeathMark.SpriteBatch.RemoveSprite(m_marks[itr].Sprite);
                    m_marks.RemoveAt(itr);
                }
            }
        }
    }

    public void AddDeadMark(Vector3 position, float size, bool lead, Color color, float splashTimer)
    {
        // Marks are nudged by (0.4, 0.1, 0.4); ordinary ones pick tache_1 to tache_5, since the
        // integer Random.Range excludes 6, while a lead mark uses tache_lead at size 7.
        position += new Vector3(0.4f,0.1f,0.4f);
        string splashName = "tache_" + UnityEngine.Random.Range(1, 6);
        if (lead)
        {
            splashName = "tache_lead";
            size = 7;
        }
        Sprite mark = m_spriteBatchDeathMark.AddSprite(size, size, splashName, position);
        mark.offset = position;
        mark.SetColor(color);
        mark.SetSizeXZ(size, size);
        m_spriteBatchDeathMark.SpriteBatch.UpdateBounds();
        m_marks.Add(new DeadMarkInfos(mark, splashTimer));
    }
}

class DeadMarkInfos
{
    public Sprite Sprite;
    public float Timer;
    public float Duration;
    /// <summary>
    /// Duration keeps the starting time for the fade-in math while Timer counts down.
    /// </summary>
    public DeadMarkInfos(Sprite sprite, float timer)
    {
        Sprite = sprite;
        Timer = timer;
        Duration = timer;
    }
}
