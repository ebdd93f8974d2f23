/*
 * Draws a rain and lightning overlay, and keeps it only when the loader's transition type is
 * RainMicro; otherwise Awake destroys the object. Start builds a 5 by 3 grid of rain children with
 * three sprites each. Update advances a three-step cycle every 0.05 seconds, and each third of the
 * children runs one step apart from the others. CheckLightning runs every frame, flashing the
 * lightning sprite at random intervals and again shortly after with thunder. StopRain silences
 * both sounds and deactivates the object.
 */
using UnityEngine;

public class Rain : MonoBehaviour
{
    public const int WidthRainCount = 5;
    public const int HeightRainCount = 3;
    public const float SizeCoeff = 0.15f;
    /// <summary>
    /// Seconds between steps of the three-step drop cycle.
    /// </summary>
    public const float TimePerFrame = 0.05f;
    public const float RandomRangitudeX = 180;
    public const float RandomRangitudeY = 150;
    public const float SpaceWidthCoeff = 200;
    public const float SpaceHeightCoeff = 200;
    public const float OffsetX = -10;
    public const float OffsetY = -100;
    public const float RandomRangitude = 75;

    public const float TimeBetweenLightningMax = 12;
    public const float TimeBetweenLightningMin = 2;
    public const float SecondLightning = 0.2f;
    public const float LightningRandomRange = 2.5f;

    public Transform RainParent = null;
    public GameObject RainChild = null;
    public UISprite LightningChild = null;
    /// <summary>
    /// Starts at 0, so the first frame always triggers a flash.
    /// </summary>
    float m_nextLightning = 0;
    float m_nextEndLightning = 0;
    /// <summary>
    /// Frames left before the lightning sprite is hidden; it goes negative to hide it.
    /// </summary>
    int m_frameLightningDrawn = 0;
    /// <summary>
    /// One random offset per step, shared by every child that restarts its cycle in that step.
    /// </summary>
    Vector3 m_randomMove;
    int m_totalRainCount;
    /// <summary>
    /// Children per phase group: 15 / 3 = 5, so indices 0-4, 5-9 and 10-14 form the three groups.
    /// </summary>
    int m_dividedByThree;
    int m_startRainIndex;
    int m_endRainIndex;
    int m_indexSplashGround;

    Transform[] m_rainTransforms;
    UISprite[] m_rainSprites;
    Vector3[] m_initialPositions;

    float m_timer = 0;
    int m_step = 0;
    float m_timerLightning = 0;
    public static Rain Instance;


    public void StopRain()
    {
        AudioController.Stop("Amb_Rain_Lp");
        AudioController.Stop("Amb_Thunder_Rnd");
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Awake()
    {
        // Only the RainMicro transition keeps the rain; any other type removes it before Start
        // runs.
        if (CommonLoader.Instance.TransitionType != CameraFade.AnimationType.RainMicro)
        {
          
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
    }
    void Start ()
    {
        m_totalRainCount = WidthRainCount * HeightRainCount;
        m_dividedByThree = m_totalRainCount / HeightRainCount;
        m_initialPositions = new Vector3[m_totalRainCount];
        m_rainTransforms = new Transform[m_totalRainCount];
        // Three sprites per child, so child n owns slots 3n, 3n+1 and 3n+2 (45 slots in all).
        m_rainSprites = new UISprite[m_totalRainCount * HeightRainCount];
        int rainChildIndex = 0;
        for (int width = 0; width < WidthRainCount; ++width)
        {
            for (int height = 0; height < HeightRainCount; ++height)
            {
                GameObject toAdd = Instantiate(RainChild) as GameObject;
                toAdd.transform.parent = RainParent;
                // Centres the grid: x runs (0..4 - 2) * 200 - 10, giving -410 to 390, and y runs
                // (0..2 - 1) * 200 - 100, giving -300 to 100.
                toAdd.transform.localPosition = new Vector3((width - (int)(WidthRainCount/2)) * SpaceWidthCoeff + OffsetX, (height - (int)(HeightRainCount/2)) * SpaceHeightCoeff + OffsetY, 0f);
                m_rainTransforms[rainChildIndex] = toAdd.transform;

                m_rainSprites[rainChildIndex * 3] = toAdd.transform.GetChild(0).GetComponent<UISprite>();
                m_rainSprites[rainChildIndex * 3 + 1] = toAdd.transform.GetChild(1).GetComponent<UISprite>();
                m_rainSprites[rainChildIndex * 3 + 2] = toAdd.transform.GetChild(2).GetComponent<UISprite>();
                // The third sprite starts hidden and is not changed by the cycle.
                m_rainSprites[rainChildIndex * 3 + 2].alpha = 0;
                m_initialPositions[rainChildIndex++] = toAdd.transform.localPosition;
                toAdd.transform.localScale = Vector3.one * SizeCoeff;
                toAdd.SetActive(true);
            }
        }
        m_startRainIndex = 0;
        m_endRainIndex = m_totalRainCount;
        AudioController.Play("Amb_Rain_Lp");
    }

    // Update is called once per frame
    void Update ()
    {
        m_timer += Time.deltaTime;
        m_timerLightning += Time.deltaTime;
        CheckLightning();
        // The timer resets to 0 rather than carrying the excess, so a slow frame does not make
        // steps catch up.
        if (m_timer > TimePerFrame)
        {
            m_step++;
            if (m_step > 2)
                m_step = 0;
            m_timer = 0;
        }
        else
            return;
        ActivateChild(m_step);
    }

    void SetRandomPosition(int rainChildIndex)
    {
        m_rainTransforms[rainChildIndex].localPosition = m_initialPositions[rainChildIndex] + m_randomMove;
    }

    /// <summary>
    /// Steps each child through its phase: phase 0 moves it to a new random spot and shows sprite
    /// 0, phase 1 swaps to sprite 1, and phase 2 hides sprite 1, leaving both hidden.
    /// </summary>
    void ActivateChild(int step)
    {
        // The offset ranges are ±180 in x and ±150 in y around each child's initial position.
        m_randomMove = new Vector3(Random.Range(-RandomRangitudeX, RandomRangitudeX), Random.Range(-RandomRangitudeY, RandomRangitudeY));
        for (int rainChildIndex = m_startRainIndex; rainChildIndex < m_endRainIndex; ++rainChildIndex)
        {
            int spriteIndex = rainChildIndex * 3;
            int ordredIndex = GetIndex(rainChildIndex,step);
            switch (ordredIndex)
            {
                case 0:
                    SetRandomPosition(rainChildIndex);
                    m_rainSprites[spriteIndex].alpha = 1;
                    m_rainSprites[spriteIndex + 1].alpha = 0;
                    break;
                case 1:
                    m_rainSprites[spriteIndex].alpha = 0;
                    m_rainSprites[spriteIndex + 1].alpha = 1;
                    break;
                case 2:
                    m_rainSprites[spriteIndex + 1].alpha = 0;
                    break;
            }
        }
    }

    /// <summary>
    /// Offsets the step by the child's group. At step 1, group 0 is in phase 1, group 1 in phase 2
    /// and group 2 in phase 0.
    /// </summary>
    int GetIndex(int rainIndex, int step)
    {
        int line = rainIndex / m_dividedByThree;
        if (line == 0)
            return step;
        else if (line == 1)
            return (step + 1) % HeightRainCount;
        return (step + 2) % HeightRainCount;
    }

    void CheckLightning()
    {
        // Sets a new interval of sqrt(t) * 10 + 2 seconds, so between 2 and 12. For t = 0.25 the
        // next flash comes after 7 s, and the second flash, which plays thunder, comes after 0.05
        // s.
        if (m_timerLightning > m_nextLightning)
        {
            float timeReal = Random.Range(0f, 1f);
            m_nextLightning = Mathf.Sqrt(timeReal) * 10f + TimeBetweenLightningMin;
            m_nextEndLightning = timeReal * SecondLightning;
            m_timerLightning = 0;
            m_frameLightningDrawn = 2;
            LightningChild.alpha = 1;
        }
        else
        {
            // The second flash copies the next interval into the end time so it fires once per
            // interval.
            if (m_timerLightning > m_nextEndLightning)
            {
                m_nextEndLightning = m_nextLightning;
                m_frameLightningDrawn = 2;
                LightningChild.alpha = 1;
                AudioController.Play("Amb_Thunder_Rnd");
            }
        }
        // Set to 2 and then counted down in the same frame, so the sprite stays lit for two frames
        // before alpha returns to 0.
        m_frameLightningDrawn--;
        if(m_frameLightningDrawn < 0)
        {
            LightningChild.alpha = 0;
        }

    }
}
