/*
 * Drives the tutorial pointing hand, a UI object whose local position is tweened toward a pointed
 * object, a default rest spot or, in world mode, a ground marker named HandTarget. Each frame,
 * Update syncs world mode, lets UpdateScreenTarget follow or release the target, and then, when
 * enabled, cycles the hand between prisoner squads. Viewport coordinates map to UI space by
 * multiplying x by the hand camera's aspect times the root's manual height and y by the manual
 * height, with depth fixed at -100.
 */
using UnityEngine;
using System;

public class TutorialHandManager : MonoBehaviour
{
    public Vector3 DefaultPosition = new Vector3(185, 350, -100);
    [NonSerialized, HideInInspector]
    public string AnimAfterMove = "Point";

    public float MoveToTargetDuration = 0.5f;
    public float ScreenRatioOffset = 100f;
    public Camera HandCamera;
    public UIRoot Root;
    public GameObject HandTarget;
    public bool StartOnWorldPosition = false;
    private bool m_useWorldTarget = false;
    private GameObject m_objectToPoint = null;
    private Vector3 LastCamPosition;
    private TweenPosition m_Tweener;
    public bool UseWorldTarget
    {
        get
        {
            return m_useWorldTarget;
        }
        // Turning world mode on first drops HandTarget onto the ground point under the hand, so
        // tracking starts where the hand already is; turning it off clears the target.
        // StartOnWorldPosition is kept equal so Update does not flip the mode back.
        set
        {
            if (value)
            {
                SetTargetUnderHand();

                m_objectToPoint = HandTarget;
            }
            else
                m_objectToPoint = null;

            m_useWorldTarget = value;
            StartOnWorldPosition = value;
        }
    }

    private void SetTargetUnderHand()
    {
        // Inverts the UI mapping: with a manual height of 720 and aspect 16/9, a hand at (640,
        // 360) becomes viewport (0.5, 0.5), which is cast from the main camera onto the y = 0
        // plane. If the ray misses, HandTarget keeps its position.
        Ray vRay = Camera.main.ViewportPointToRay(new Vector3(transform.localPosition.x / (HandCamera.aspect * Root.manualHeight), transform.localPosition.y / Root.manualHeight, -100f));
        Plane vPlane = new Plane(Vector3.up, Vector3.zero);

        float distance = float.MaxValue;
        Vector3 position = HandTarget.transform.position;
        if (vPlane.Raycast(vRay, out distance))
        {
            position = vRay.origin + (vRay.direction * distance);
        }

        HandTarget.transform.position = position;
    }
    public Vector3 prisonnerOffset;
    public GameObject ObjectToPoint
    {
        get
        {
            return m_objectToPoint;
        }
        set
        {
            // In world mode the target stays HandTarget and only that marker is tweened to the new
            // object; in screen mode the new object is stored. Either way, TargetChanged makes the
            // next frame start a fresh move.
            if (m_useWorldTarget)
            {
                if (value != null)
                {
                    HandTarget.GetComponent<TweenPosition>().from = HandTarget.transform.position;
                    HandTarget.GetComponent<TweenPosition>().to = value.transform.position;
                    HandTarget.GetComponent<TweenPosition>().Reset();
                    HandTarget.GetComponent<TweenPosition>().Play(true);
                }
            }
            else
            {
                m_objectToPoint = value;
            }

            TargetChanged = true;
        }
    }

    public void Awake()
    {
        HandTarget = GameObject.Find("HandTarget");
        // Gives the object a TweenPosition aimed at its current position, so nothing moves and
        // m_Tweener below can be cached.
        TweenPosition.Begin(this.gameObject, 0.5f, transform.localPosition);
        m_Tweener = GetComponent<TweenPosition>();

    }
    string m_nextAnimeName;
    public void Start()
    {
        m_useWorldTarget = false;
        if (PoolManager.Instance != null)
            m_prisonnersParent = GameObject.Find("PrisonnersParent").transform;

        if (Application.loadedLevelName == "scene_tuto_micro")
        {
            // In the micro tutorial, screens other than 16:9 and 16:10 get the rest spot (160,
            // 363, -100).
            switch (GameTools.GetScreenRation())
            {
                case SCREEN_RATIO.RATIO_16_9:
                case SCREEN_RATIO.RATIO_16_10:
                    break;
                default:
                    DefaultPosition = new Vector3(185, 350, -100);
                    DefaultPosition = new Vector3(160, 363, -100);
                    break;
            }
        }
    }

    void UpdateScreenTarget()
    {

        if (ObjectToPoint != null)
        {
            UpdateTargetPoint();
            WaitForAnim -= Time.deltaTime;
            // WaitForAnim counts down from the move duration, and this check passes only on the
            // frame it crosses zero, so AnimAfterMove plays once per move.
            if (WaitForAnim < 0f && WaitForAnim + Time.deltaTime >= 0f)
            {
                SpriteRoot.GetComponent<SpriteAnimable>().PlayAnimation(AnimAfterMove);
                AnimAfterMove = "Point";
            }
        }
        else
        {
            if (TargetChanged)
            {
                // The rest spot shifts right by ScreenRatioOffset scaled against 4:3: at 16:9 that
                // is 100 × 1.778 / 1.333 ≈ 133 units.
                Vector3 currentValue = DefaultPosition + new Vector3(ScreenRatioOffset * HandCamera.aspect / 1.3333334f, 0, 0);
                m_Tweener.from = transform.localPosition;
                m_Tweener.to = currentValue;
                m_Tweener.duration = MoveToTargetDuration;
                m_Tweener.Reset();
                m_Tweener.Play(true);

            }
        }
    }


    // Update is called once per frame
    #region //Pointe les Prisonniers
    public bool PointPrisonnerEnable = true;
    public GameObject SpriteRoot;
    public void Update()
    {
        if (StartOnWorldPosition != UseWorldTarget)
            UseWorldTarget = StartOnWorldPosition;
        UpdateScreenTarget();
        if (PointPrisonnerEnable == false)
        {
            return;
        }

        m_checkFrequency -= Time.deltaTime;

        PrisonnerSoldier[] prisonners = m_prisonnersParent.GetComponentsInChildren<PrisonnerSoldier>();
        if (prisonners == null || prisonners.Length == 0)
        {
            NoMorePrisonners();
            return;
        }
        // A lone prisoner that was already counted on the last pass keeps being pointed at without
        // restarting the move.
        if ((prisonners.Length == 1) && (m_PreviousPrisonnerLength == prisonners.Length))
        {
            return;
        }


        if (m_checkFrequency > 0f)
            return;

        if (m_prisonnerFakeWorldPosition == null)
            m_prisonnerFakeWorldPosition = new GameObject("FakeLeader");
        m_checkFrequency = CheckFrequency;
        m_PreviousPrisonnerLength = prisonners.Length;

        // Steps from the -1 reset value to 0, then wraps by the current count: with three
        // prisoners the order is 0, 1, 2, 0.
        curentPrisonnerPointed = ((curentPrisonnerPointed + 1) % prisonners.Length);

        // A shared FakeLeader object is moved to the squad leader's position and pointed at in
        // place of the prisoner.
        m_prisonnerFakeWorldPosition.transform.position = prisonners[curentPrisonnerPointed].Squad.Leader.Position;

        ObjectToPoint = m_prisonnerFakeWorldPosition;

        // This move takes 0.3 seconds instead of 0.5, and the hand switches to PointPrisonner on
        // arrival.
        MoveToTargetDuration = 0.3f;
        SpriteRoot.GetComponent<SpriteAnimable>().PlayAnimation("Move");
        AnimAfterMove = "PointPrisonner";
    }

    private float CheckFrequency = 0.8f;
    /// <summary>
    /// Starts far below zero so no after-move animation fires before a first move arms it.
    /// </summary>
    private float WaitForAnim = -15f;
    private int curentPrisonnerPointed = -1;
    private float m_checkFrequency = 0f;

    /// <summary>
    /// Releases the target only if a prisoner was being pointed, and forces Idle only if prisoners
    /// existed on the last pass, so repeated empty frames change nothing.
    /// </summary>
    private void NoMorePrisonners()
    {
        if (curentPrisonnerPointed != -1)
        {
            m_objectToPoint = null;
        }
        curentPrisonnerPointed = -1;

        if (m_PreviousPrisonnerLength > 0)
        {
            SpriteRoot.GetComponent<SpriteAnimable>().ForceNextAnim("Idle");
        }

        m_PreviousPrisonnerLength = 0;
    }

    bool TargetChanged;

    private int m_PreviousPrisonnerLength = 0;
    private Transform m_prisonnersParent;
    private GameObject m_prisonnerFakeWorldPosition;
    #endregion

    public void SetScreenPosition(Vector3 pos)
    {

        
        Vector3 currentValue;
        currentValue = new Vector3(pos.x * HandCamera.aspect * Root.manualHeight, pos.y * Root.manualHeight, -100);
        transform.localPosition = currentValue;
    }


    public void PointScreenPosition(Vector3 pos)
    {
        // With no target and the flag lowered, UpdateScreenTarget leaves the hand alone, so this
        // tween is not replaced by a return to the rest spot.
        TargetChanged = false;
        m_objectToPoint = null;
        Vector3 currentValue;
        currentValue = new Vector3(pos.x * HandCamera.aspect * Root.manualHeight, pos.y * Root.manualHeight, -100);

        m_Tweener.from = transform.localPosition;
        m_Tweener.to = currentValue;
        m_Tweener.duration = MoveToTargetDuration;
        m_Tweener.Reset();
        m_Tweener.Play(true);


    }

    private void UpdateTargetPoint()
    {
        // A new target starts a tween to its projected screen point, adding prisonnerOffset when
        // the target holds a PrisonnerSoldier. Later frames snap the hand onto the target instead,
        // so it follows movement.
        if (TargetChanged == true)
        {
            Vector3 offset = Vector3.zero;
            if (ObjectToPoint.GetComponentInChildren<PrisonnerSoldier>() != null)
            {
                offset = prisonnerOffset;
            }
            if (m_useWorldTarget)
            {
            }
            else
            {
                Vector3 position = Camera.main.WorldToViewportPoint(ObjectToPoint.transform.position + offset);

                Vector3 currentValue;
                currentValue = new Vector3(position.x * HandCamera.aspect * Root.manualHeight, position.y * Root.manualHeight, -100);
                m_Tweener.from = transform.localPosition;
                m_Tweener.to = currentValue;
                m_Tweener.duration = MoveToTargetDuration;
                m_Tweener.Reset();
                m_Tweener.Play(true);
                WaitForAnim = MoveToTargetDuration;
                MoveToTargetDuration = .5f;
            }
            // Arms the countdown that plays AnimAfterMove once the move should be over, then
            // restores the 0.5-second duration so a one-off shorter move does not carry over.
            WaitForAnim = MoveToTargetDuration;
            MoveToTargetDuration = 0.5f;
            TargetChanged = false;
        }
        else
        {
            Vector3 offset = Vector3.zero;
            // Here a name containing Prisonner also triggers the offset. In world mode, this
            // branch keeps the hand over HandTarget while the marker's own tween moves it.
            if (ObjectToPoint.GetComponentInChildren<PrisonnerSoldier>() != null || ObjectToPoint.name.Contains("Prisonner"))
            {
                offset = prisonnerOffset;
            }
            else
            {
                offset = Vector3.zero;
            }
            Vector3 position = Camera.main.WorldToViewportPoint(ObjectToPoint.transform.position + offset);
            Vector3 currentValue = new Vector3(position.x * HandCamera.aspect * Root.manualHeight, position.y * Root.manualHeight, -100);
            gameObject.transform.localPosition = currentValue;
        }
    }

    #region SoundFunction
    public void PlayPointSound()
    {
        AudioController.Play("Gui_Tuto_Hand_Point");
    }

    public void PlayDirectionSound()
    {
        AudioController.Play("Gui_Tuto_Hand_Direction");
    }
    public void PlayTwirlSound()
    {
        AudioController.Play("Gui_Tuto_Hand_Twirl");
    }

    public void PlayDrawSound()
    {
        AudioController.Play("Gui_Tuto_Hand_Range");
    }

    public void SoundGood()
    {
        AudioController.Play("Mus_Jingle_Tuto_Hand_Done");
    }

    /// <summary>
    /// Stops the four hand sounds but not the jingle started by SoundGood.
    /// </summary>
    public void StopSounds()
    {
        AudioController.Stop("Gui_Tuto_Hand_Point");
        AudioController.Stop("Gui_Tuto_Hand_Direction");
        AudioController.Stop("Gui_Tuto_Hand_Twirl");
        AudioController.Stop("Gui_Tuto_Hand_Range");
    }
    #endregion

    public void SimulateClic()
    {
        Transform sprite = SpriteRoot.transform.FindChild("Sprite");

        // Offsets the hand by the sprite's local x times one minus its x scale (local x 20 at
        // scale 0.5 gives 10); y and z are dropped.
        Vector3 click = (sprite.localPosition - sprite.localScale.x * sprite.localPosition);
        click.y = 0f;
        click.z = 0f;
        click = click + transform.localPosition;

        // Uses the same ground-plane cast as SetTargetUnderHand, then raises the marker to y 0.1
        // and turns it 90 degrees about x so it lies flat.
        Ray vRay = Camera.main.ViewportPointToRay(new Vector3(click.x / (HandCamera.aspect * Root.manualHeight), click.y / Root.manualHeight, -100f));
        Plane vPlane = new Plane(Vector3.up, Vector3.zero);

        float distance = float.MaxValue;
        Vector3 position = HandTarget.transform.position;
        if (vPlane.Raycast(vRay, out distance))
        {
            position = vRay.origin + (vRay.direction * distance);
        }
        position.y = 0.1f;
        GameObjectExtension.Instantiate("Micro/Tutorial/TutoTarget", position, Quaternion.Euler(90, 0f, 0f));

    }
}
