/*
 * Moves a medal sprite in local space each frame in one of two modes. With Gravity set it flies an
 * arc. Otherwise it slides downward, first at Speed for Timer seconds and then with a decaying
 * speed factor, while its depth and its shadow's depth follow its height and the shadow copies its
 * alpha. It also turns grey once when LevelCreation reports DarkMoney.
 */
using UnityEngine;

public class MedalMacro : MonoBehaviour
{
    public float Speed = 1;

    public float DirectionX;

    public float SlowSpeedY = 200;

    public float Timer = 0.2f;

    public GameObject Shadow;

    public bool Gravity;

    private UISprite m_sprite;
    private UISprite m_shadowSprite;
    
    /// <summary>
    /// Caches the UISprite on this object on first access.
    /// </summary>
    public UISprite Sprite
    {
        get
        {
            if (m_sprite == null)
            {
                m_sprite = GetComponent<UISprite>();
            }
            return m_sprite;
        }
    }

    private float m_currentSpeedFactor;
    private float m_timer = 0;

    private bool m_darken;

    private static int s_medalCountID = 0;

    // Use this for initialization
    void Start()
    {
        m_currentSpeedFactor = 1;
        m_shadowSprite = Shadow.GetComponent<UISprite>();

        if (s_medalCountID >= 250)
            s_medalCountID = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (Gravity)
        {
            // Speed acts as vertical velocity and drops by SlowSpeedY each second, so y rises
            // while Speed is positive and then falls; x drifts at DirectionX per second.
            Speed -= Time.deltaTime * SlowSpeedY;
            transform.localPosition = new Vector3(
                transform.localPosition.x + DirectionX * Time.deltaTime,
                transform.localPosition.y + Time.deltaTime * Speed,
                transform.localPosition.z);
        }
        else
        {
            // Lower medals get a higher depth and draw on top: y 0 gives -1000 and y -50 gives
            // -950. The shadow stays one step below.
            Sprite.depth = -1000 - (int)transform.localPosition.y;
            m_shadowSprite.depth = -1001 - (int)transform.localPosition.y;

            // m_darken makes this block run once: the colour halves to grey with its alpha kept,
            // and both scoring loops stop.
            if (LevelCreation.Instance.DarkMoney && !m_darken)
            {
                Sprite.color = new Color(0.5f, 0.5f, 0.5f, Sprite.color.a);
                m_darken = true;
                AudioController.Stop("Gui_Macro_Scoring_Prism_Lp");
                AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");
            }

            m_shadowSprite.alpha = Sprite.alpha;

            // After Timer seconds the speed factor drops by 0.95 per second. x moves at 1.5 ×
            // DirectionX and y falls at SlowSpeedY, both scaled by that factor, and the shadow is
            // shown.
            if (m_timer > Timer)
            {
                m_currentSpeedFactor -= Time.deltaTime * 0.95f;
                transform.localPosition = new Vector3(
                transform.localPosition.x + DirectionX * Time.deltaTime * m_currentSpeedFactor * 1.5f,
                transform.localPosition.y - Time.deltaTime * SlowSpeedY * m_currentSpeedFactor,
               transform.localPosition.z);

                Shadow.SetActive(true);
            }
            else
            {
                m_timer += Time.deltaTime;

                transform.localPosition = new Vector3(
                    transform.localPosition.x + DirectionX * Time.deltaTime,
                    transform.localPosition.y - Time.deltaTime * Speed,
                   transform.localPosition.z);
            }
        }
    }
}
