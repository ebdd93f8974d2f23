/*
 * Animates a level label: a quick TweenScale bump after StartDelay, then an outline colour that
 * goes from black to white over Duration. Once Duration has passed, it reads the label's number
 * and keeps writing that number back into the text.
 */
using UnityEngine;

public class LevelUpLabelFeedback : MonoBehaviour {

    public float StartDelay;

    public float Duration;

    public Vector3 From;

    public Vector3 To;

    private float m_effectTimer = 0;

    private Vector3 m_labelColor = Vector3.zero;

    private Vector3 m_objColor = Vector3.one;

    private int m_level;

    private float m_timer;

    /// <summary>
    /// Overrides the TweenScale on this object so it runs from From to To in 0.1 s after
    /// StartDelay.
    /// </summary>
    void Start()
    {
        TweenScale ts = GetComponent<TweenScale>();
        ts.delay = StartDelay;
        ts.from = From;
        ts.to = To;
        ts.duration = 0.1f;
        ts.enabled = true;
        m_timer = 0;
    }

    void Update()
    {
        m_timer += Time.deltaTime;
        if (m_timer > StartDelay)
        {
            m_effectTimer += Time.deltaTime;
            Color objColor = GetComponent<TweenColor>().color;
            Vector3 finalColor;
            // This equals m_effectTimer < Duration. Past Duration, 1 - t/Duration is negative and
            // Vector3.Lerp clamps it to 0, so the outline stays black from then on.
            if (m_effectTimer / 2 < Duration / 2)
            {
                finalColor = Vector3.Lerp(m_labelColor, m_objColor, (m_effectTimer * 1) / Duration);
            }
            else
            {
                if (m_level == 0)
                {
                    // Parses only while m_level is 0, so a label reading 0 or holding non-numeric
                    // text is parsed again each frame.
                    int.TryParse(GetComponent<UILabel>().text, out m_level);
                }

                finalColor = Vector3.Lerp(m_labelColor, m_objColor, 1f - (m_effectTimer * 1) / Duration);
                GetComponent<UILabel>().text = string.Empty + m_level;
            }
            GetComponent<UILabel>().effectColor = new Color(finalColor.x, finalColor.y, finalColor.z, 1.0f);
        }
    }
}
