/*
 * Plays a beam effect in three phases. A light ray and its shadow widen and fade in over fadeIn
 * seconds, the ray's width flickers until fadeOut, and then both fade out within 0.2 s. Unless
 * ReviveOnly is set, the BeamOut animation starts 0.3 s in; PlayReviveAnimation plays BeamIn, and
 * GetOutPart and GetInPart return part 1 of those animations.
 */
using UnityEngine;
using System.Collections;

public class MercenaryDeathBeam : MonoBehaviour
{
    public bool Revive;

    public bool ReviveOnly;

    public GameObject LightRay;

    public GameObject Shadow;

    /// <summary>
    /// Seconds for the ray and shadow to grow from zero width and full transparency to their start
    /// width and full opacity.
    /// </summary>
    public float fadeIn;

    public float fadeOut;

    public float StartMercOutAnimation;

    public float MercOutAnimationDuration;

    public float StartMercInAnimation;

    public float MercInAnimationDuration;

    public float StartReviveTime;

    private Vector3 startLightRayScale;

    private Vector3 startShadowScale;

    private SpriteAnimable m_animator;

    public SpriteAnimable Animator
    {
        get
        {
            if (m_animator == null)
            {
                m_animator = GetComponent<SpriteAnimable>();
            }
            return m_animator;
        }
    }

    private int m_step;

    private float m_timer;

    private float m_beamYScale;

    // Use this for initialization
    void Start()
    {
        if (!ReviveOnly)
            StartCoroutine(PlayBeamOutAnimation());

        // Without Revive, the fade-out always starts at 0.9 s, whatever value was set.
        if (!Revive)
            fadeOut = 0.9f;

        // The start scales are captured before any Update runs, so the fade-in and the flicker
        // work from the scale the objects begin with.
        startLightRayScale = LightRay.transform.localScale;
        startShadowScale = Shadow.transform.localScale;
    }

    IEnumerator PlayBeamOutAnimation()
    {
        yield return new WaitForSeconds(0.3f);
        Animator.PlayAnimation("BeamOut");
    }

    // Update is called once per frame
    void Update()
    {
        m_timer += Time.deltaTime;

        if (m_timer < fadeIn)
        {
            // Width and alpha both scale by m_timer / fadeIn. With fadeIn at 0.5, at 0.25 s the
            // objects have half width and alpha 0.5; height and depth stay unchanged.
            LightRay.transform.localScale = new Vector3(startLightRayScale.x * m_timer * (1 / fadeIn), startLightRayScale.y, startLightRayScale.z);
            LightRay.renderer.material.SetColor("_Color", new Color(1, 1, 1, m_timer * (1 / fadeIn)));

            Shadow.transform.localScale = new Vector3(startShadowScale.x * m_timer * (1 / fadeIn), startShadowScale.y, startShadowScale.z);
            Shadow.renderer.material.SetColor("_Color", new Color(1, 1, 1, m_timer * (1 / fadeIn)));
        }

        if (m_timer > fadeIn && m_timer < fadeOut)
        {
            // The width swings by ±0.2 around the start width at 50 rad/s, about 8 Hz.
            LightRay.transform.localScale = new Vector3(startLightRayScale.x + 0.2f * Mathf.Sin(m_timer * 50), startLightRayScale.y, startLightRayScale.z);
        }

        if (m_timer > fadeOut)
        {
            // Alpha drops by 5 per second after fadeOut and reaches 0 at fadeOut + 0.2 s, which is
            // 1.1 s when fadeOut is 0.9.
            LightRay.renderer.material.SetColor("_Color", new Color(1, 1, 1, 1f - (m_timer - fadeOut) * 5));
            Shadow.renderer.material.SetColor("_Color", new Color(1, 1, 1, 1f - (m_timer - fadeOut) * 5));
        }
    }

    public void PlayReviveAnimation()
    {
        Animator.PlayAnimation("BeamIn");
    }

    public SpritePartAnimable GetOutPart()
    {
        return Animator.GetAnimationPart("BeamOut", 1);
    }

    public SpritePartAnimable GetInPart()
    {
        return Animator.GetAnimationPart("BeamIn", 1);
    }
}
