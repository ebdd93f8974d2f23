/*
 * Drives the main orthographic camera for panning and pinch zooming. Touch input is read only when
 * other code calls ManualUpdate, which turns a one-finger drag into a position target and a
 * two-finger pinch into an orthographic-size target. LateUpdate eases the camera toward both
 * targets every frame. Unless DontBlockCamera is set, it also shifts the camera so the visible
 * screen rectangle stays between the MinCameraEnd and MaxCameraEnd scene objects. When
 * DontBlockCamera is set in the CreationMap level, the position is instead clamped to an
 * aspect-ratio-dependent X range and a fixed Y range, but only when there is more than one area.
 * The static flags let other code disable input and poll whether the camera has arrived.
 */
using UnityEngine;

public class CreationCameraUpdater : MonoBehaviour 
{ 
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened updater
	/// until that one is destroyed.
	/// </summary>
	public static CreationCameraUpdater Instance;

	public GameObject GameplayPanel;

	/// <summary>
	/// ZoomMin and ZoomMax bound the orthographic size a pinch can request in CheckZoom; a smaller
	/// size shows less of the world.
	/// </summary>
	public const float ZoomMin = 0.8f;
	public const float ZoomOneArea = 1.36f;
	public const float ZoomMax = 2.5f;
	public const float ZoomStart = 3.2f;

    /// <summary>
    /// Upper limit, in world units per second, of how fast UpdateZoom changes the orthographic
    /// size.
    /// </summary>
    public float ZoomSpeedMax = 10.0f;

	/// <summary>
	/// Upper limit, in world units per second, of the eased translation in UpdateCameraTranslation.
	/// </summary>
	public float MoveSpeedMax = 17.5f;
    public const float DefaultMoveSpeedMax = 17.5f;

    [HideInInspector]
	public static bool CameraMoving = false;

	[HideInInspector]
	public static bool DontBlockCamera = false;

    /// <summary>
    /// Static, so it survives scene loads; Awake resets it so every new updater starts with input
    /// enabled.
    /// </summary>
    private static bool s_disableCamera = false;

    public static bool DisableCamera
    {
        get { return s_disableCamera; }
        set { s_disableCamera = value; }
    }

    /// <summary>
    /// Chosen in Start from the detected screen ratio and used only by the two Clamp methods; if
    /// the ratio matches none of the three cases, both stay 0 and clamping pins x to 0.
    /// </summary>
    float xMaxCamera;
    float xMaxCamera_4_3 = 13.27f;
    float xMaxCamera_16_10 = 12.615f;
    float xMaxCamera_16_9 = 12.178f;
    float xMinCamera;
    float xMinCamera_4_3 = 9.768f;
    float xMinCamera_16_10 = 10.422f;
    float xMinCamera_16_9 = 10.858f;

    /// <summary>
    /// Clears the static reference so callers testing Instance for null do not reach a destroyed
    /// component.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
    }

	void Awake()
	{
		Instance = this;
        DisableCamera = false;
    }
	
	void Start()
    {
        // Both bound markers are dereferenced by UpdateZoom and UpdateCameraTranslation whenever
        // DontBlockCamera is false, so the scene must contain objects with these names.
        m_cameraMinEnd = GameObject.Find("MinCameraEnd");
        m_cameraMaxEnd = GameObject.Find("MaxCameraEnd");

        m_cameraMinEnd = GameObject.Find("MinCameraEnd");
        m_cameraMaxEnd = GameObject.Find("MaxCameraEnd");

        SCREEN_RATIO eRatio = GameTools.GetScreenRation();

        if (eRatio == SCREEN_RATIO.RATIO_4_3)
        {
            xMaxCamera=xMaxCamera_4_3;
            xMinCamera=xMinCamera_4_3;
        }
        if (eRatio == SCREEN_RATIO.RATIO_16_10)
        {
            xMaxCamera=xMaxCamera_16_10;
            xMinCamera=xMinCamera_16_10;
        }

        if (eRatio == SCREEN_RATIO.RATIO_16_9)
        {
            xMaxCamera=xMaxCamera_16_9;
            xMinCamera=xMinCamera_16_9;
        }
	}

    /// <summary>
    /// False while the current press began over a CameraBlocker or UIButton, so dragging from UI
    /// does not pan; a release makes it true again.
    /// </summary>
    bool m_canMove = true;

	/// <summary>
	/// Null when no zoom is in progress; UpdateCameraTranslation reports DestinationReached only
	/// while this is null.
	/// </summary>
	float? m_zoomDestination;
	GameObject m_cameraMinEnd;
	GameObject m_cameraMaxEnd;
	/// <summary>
	/// Finger distance in pixels captured when a pinch starts; it is the fixed baseline for the
	/// whole pinch, and null means the next two-finger frame takes a new baseline.
	/// </summary>
	float? m_fingersDistance;

	/// <summary>
	/// Together with m_lastPanelPosition, this is the world point under the finger and the camera
	/// position at drag start; panning keeps that world point under the finger.
	/// </summary>
	Vector3 m_pressedWorldPosition;
	Vector3 m_lastPanelPosition;
	Vector3 m_destination;
	bool m_isMoving = false;

    static bool s_destinationReached;
	/// <summary>
	/// Set to 0.2 seconds by each pinch step and counted down per input frame, so the finger left
	/// down after a pinch does not start panning right away.
	/// </summary>
	float m_ignoreMoveTimer = 0.0f;
    /// <summary>
    /// Becomes true once the camera is within 0.0005 of its destination with no zoom pending;
    /// SetDestination and SetZoomDestination set it back to false.
    /// </summary>
    public static bool DestinationReached
    {
        get { return s_destinationReached; }
    }

	/// <summary>
	/// Also setting the destination makes the next UpdateZoom see a zero delta and finish at once,
	/// clearing the target while still running the edge correction.
	/// </summary>
	public void ForceZoom(float zoom)
	{
		Camera.main.orthographicSize = zoom;
		m_zoomDestination = zoom;
	}

    /// <summary>
    /// Animated move; unlike SetPosition, it applies no clamping.
    /// </summary>
    public void SetDestination(Vector3 position)
    {
        m_destination = position;
        s_destinationReached = false;
    }
	/// <summary>
	/// Snaps the camera immediately, and also stores the destination so UpdateCameraTranslation
	/// does not pull it back; clamping rebuilds the vector with a z of 0.
	/// </summary>
	public void SetPosition(Vector3 position)
	{
		m_destination = position;

		if(DontBlockCamera && Application.loadedLevelName == "CreationMap")
		{
			ClampDestination();
		}

		Camera.main.transform.position = m_destination;
	}

	public void SetZoomDestination(float zoom)
	{
		m_zoomDestination = zoom;
        s_destinationReached = false;
    }

	/// <summary>
	/// Not a Unity message, so input is processed only when another component calls this each
	/// frame; either flag stops new input, but LateUpdate still eases toward targets already set.
	/// </summary>
	public void ManualUpdate()
	{
		if (!DisableCamera && !DontBlockCamera)
		{
			UpdateCameraInput();
		}
	}

	/// <summary>
	/// Applied only with more than one area; for example, on 16:9 an x of 15 becomes 12.178, and a
	/// y of 2 becomes 0.95.
	/// </summary>
	public void ClampCameraPosition()
	{
		if (MacroLevelCommon.Instance == null || Camera.main==null)
		{
			return;
		}

		float x = Camera.main.transform.position.x;
		float y = Camera.main.transform.position.y;

		int nbArea = 1;
		if (MacroLevelCommon.Instance != null)
		   nbArea = MacroLevelCommon.Instance.Areas.Count;
		if (nbArea > 1)
		{
			x = Mathf.Clamp(x, xMinCamera, xMaxCamera);
			y = Mathf.Clamp(y, -1.44f, 0.95f);
		}

		Camera.main.transform.position = new Vector3(x, y);
	}

	/// <summary>
	/// Same rules as ClampCameraPosition, applied to the pending target instead of the live camera
	/// position.
	/// </summary>
	public void ClampDestination()
	{
        if (MacroLevelCommon.Instance == null)
        {
            return;
        }
		float x = m_destination.x;
		float y = m_destination.y;
		
		int nbArea = 1;
        if (MacroLevelCommon.Instance != null)
		    nbArea = MacroLevelCommon.Instance.Areas.Count;

		if (nbArea > 1)
		{
			x = Mathf.Clamp(x, xMinCamera, xMaxCamera);
			y = Mathf.Clamp(y, -1.44f, 0.95f);
		}

		m_destination = new Vector3(x, y);
	}

	/// <summary>
	/// Two pressed fingers mean pinch zoom; otherwise a single finger pans after moving at least 10
	/// pixels from where it was pressed.
	/// </summary>
	void UpdateCameraInput()
    {
		m_ignoreMoveTimer -= Time.deltaTime;

        if (InputsManager.Instance.InputScreen0.IsDown && InputsManager.Instance.InputScreen1.IsDown)
        {
			CheckZoom();
        }
        else 
        {
		
			if(InputsManager.Instance.InputScreen0.OnUp)
				m_canMove = true;
		
			if(InputsManager.Instance.InputScreen0.OnDown)
			{
				// Presses on AttackMyselfButton or ShowDifficultySelector objects always allow
				// panning; any other hovered CameraBlocker or UIButton blocks it for the whole
				// press.
				bool condition = UICamera.hoveredObject != null && (UICamera.hoveredObject.GetComponent<AttackMyselfButton>() != null || UICamera.hoveredObject.GetComponent<ShowDifficultySelector>() != null);

				if(!condition && UICamera.hoveredObject != null)
					if(UICamera.hoveredObject.GetComponent<CameraBlocker>() != null || UICamera.hoveredObject.GetComponent<UIButton>() != null)
						m_canMove = false;
					else
						m_canMove = true;
				else
					m_canMove = true;
			}
			
            if(!m_canMove)
			{
            	m_isMoving = false;
				return;
			}
			
			// Leaving the pinch branch drops the baseline, so the next pinch measures from its own
			// starting distance.
			m_fingersDistance = null;
			
			// A fresh press cancels any remaining post-pinch delay.
			if (InputsManager.Instance.InputScreen0.OnDown)
				m_ignoreMoveTimer = 0;
			
            if (m_ignoreMoveTimer < 0 && InputsManager.Instance.InputScreen0.IsDown)
            {
                if (m_isMoving == false)
                {
					if (Vector2.Distance(InputsManager.Instance.InputScreen0.Position,InputsManager.Instance.InputScreen0.PressedPosition)>=10)
					{
						m_isMoving = true;
						m_pressedWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(InputsManager.Instance.InputScreen0.Position.x, InputsManager.Instance.InputScreen0.Position.y,0));
						m_lastPanelPosition = Camera.main.transform.position;
					}
				}
				else
				{
					Vector3 newWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(InputsManager.Instance.InputScreen0.Position.x, InputsManager.Instance.InputScreen0.Position.y,0));
					Vector3 delta = newWorldPos - m_pressedWorldPosition;
					// If the finger has moved by world delta (1, 0) since the drag started, the
					// destination becomes the starting camera position minus (1, 0), so the
					// content follows the finger.
					m_destination = m_lastPanelPosition-delta;
				}
			}
			else
			{
				m_isMoving = false;
			}
        }
	}

	/// <summary>
	/// Runs after all Update calls, so targets set by this frame's input are applied in the same
	/// frame; zoom runs after translation, so its edge correction sees the moved camera.
	/// </summary>
	void LateUpdate ()
	{
        UpdateCameraTranslation();
		UpdateZoom();

		if(DontBlockCamera && Application.loadedLevelName == "CreationMap")
		{
			ClampCameraPosition();
		}
	}

	/// <summary>
	/// Speed is four times the remaining difference, clamped to between 0.025 and ZoomSpeedMax. For
	/// example, from size 2 toward 1 the speed is 4, so at deltaTime 0.02 the size becomes 1.92. It
	/// snaps to the target once a step would overshoot.
	/// </summary>
	void UpdateZoom()
	{
		if (Camera.main == null)
			return;
		
		if (m_zoomDestination!=null)
		{
			float delta = (float)m_zoomDestination - Camera.main.orthographicSize;
			float velocity = Mathf.Abs(delta) * 4;
			velocity = Mathf.Clamp(velocity, 0.025f, ZoomSpeedMax);

			float toMove = velocity * Time.deltaTime;
			if (Mathf.Abs(toMove) > Mathf.Abs(delta))
			{
				Camera.main.orthographicSize = (float)m_zoomDestination;
				m_zoomDestination = null;
			}
			else
			{
				Camera.main.orthographicSize += Mathf.Sign(delta) * toMove;
			}

			// The world positions of the screen corners give the visible extents after resizing.
			// If the left edge is at -5.3 and the min marker is at -5, d is -0.3 and the camera
			// moves 0.3 to the right.
			Vector3 screenMin = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
			Vector3 screenMax = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
			
			if(!DontBlockCamera)
			{
				if (screenMin.x < m_cameraMinEnd.transform.position.x)
				{   
					float d = screenMin.x - m_cameraMinEnd.transform.position.x;
					Camera.main.transform.SetX(Camera.main.transform.position.x - d);
				}
				if (screenMax.x > m_cameraMaxEnd.transform.position.x)
				{
					float d = screenMax.x - m_cameraMaxEnd.transform.position.x;
					Camera.main.transform.SetX(Camera.main.transform.position.x - d);
				}
				
				if (screenMin.y < m_cameraMinEnd.transform.position.y)
				{
					float d = screenMin.y - m_cameraMinEnd.transform.position.y;
					Camera.main.transform.SetY(Camera.main.transform.position.y - d);
				}
				if (screenMax.y > m_cameraMaxEnd.transform.position.y)
				{
					float d = screenMax.y - m_cameraMaxEnd.transform.position.y;
					Camera.main.transform.SetY(Camera.main.transform.position.y - d);
				}
			}
		}
	}

	/// <summary>
	/// Speed is five times the remaining distance, clamped between velocityMin and MoveSpeedMax,
	/// then scaled by deltaTime; within 0.0005 the camera stops.
	/// </summary>
	void UpdateCameraTranslation()
	{
		if (Camera.main == null)
			return;

		Vector3 direction = m_destination - Camera.main.transform.position;
		float distance = direction.magnitude;

		if (System.Math.Abs(distance) < 0.0005f)
        {
            if (m_zoomDestination == null)
            {
                s_destinationReached = true;
            }
			return;
        }

        direction.Normalize();

		float velocity = distance * 5;
		float velocityMin = 0.04f;

		// While a press is younger than 0.3 seconds, the minimum speed rises from 0.04 to 1, so
		// small remaining distances still close quickly.
		if (InputsManager.Instance.InputScreen0.IsDown && InputsManager.Instance.InputScreen0.PressedTimer < 0.3f)
			velocityMin = 1;

		velocity = Mathf.Clamp(velocity, velocityMin, MoveSpeedMax);
		velocity *= Time.deltaTime;

		Vector3 screenMin = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
		Vector3 screenMax = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

		if(!DontBlockCamera)
		{
			// For each axis, a step that would push the visible edge past a marker is rescaled so
			// it ends exactly on the marker. The refused step is added to the drag anchor, so the
			// destination computed in UpdateCameraInput moves back by that amount.
			if( direction.x < 0 )
			{
				if(screenMin.x+ direction.x *velocity < m_cameraMinEnd.transform.position.x)
				{   
					m_pressedWorldPosition.x-= direction.x *velocity;
					direction.x = (m_cameraMinEnd.transform.position.x - screenMin.x) / velocity;
				}
			}
			
			if(direction.x >0 )
			{
				if(screenMax.x+ direction.x *velocity > m_cameraMaxEnd.transform.position.x)
				{   
					m_pressedWorldPosition.x-= direction.x *velocity;
					direction.x = (m_cameraMaxEnd.transform.position.x - screenMax.x) / velocity;
				}
			}
			
			if(direction.y < 0 )
			{
				if(screenMin.y+ direction.y *velocity < m_cameraMinEnd.transform.position.y)
				{   
					m_pressedWorldPosition.y-= direction.y *velocity;
					direction.y = (m_cameraMinEnd.transform.position.y - screenMin.y) / velocity;
				}
			}
			
			if(direction.y > 0 )
			{
				if(screenMax.y+ direction.y *velocity > m_cameraMaxEnd.transform.position.y)
				{   
					m_pressedWorldPosition.y-= direction.y *velocity;
					direction.y = (m_cameraMaxEnd.transform.position.y - screenMax.y) / velocity;
				}
			}
		}
		
		// Each axis moves by its step, or snaps to the destination when the step would reach or
		// pass it.
		if (Mathf.Abs(velocity * direction.x) < Mathf.Abs(m_destination.x - Camera.main.transform.position.x))
            Camera.main.transform.SetX(Camera.main.transform.position.x + direction.x * velocity);
		else
            Camera.main.transform.SetX(m_destination.x);
		if (Mathf.Abs(velocity * direction.y) < Mathf.Abs(m_destination.y - Camera.main.transform.position.y))
            Camera.main.transform.SetY(Camera.main.transform.position.y + direction.y * velocity);
		else
            Camera.main.transform.SetY(m_destination.y);
    }

	/// <summary>
	/// Compares the current finger distance with the baseline from the pinch start and ignores
	/// differences of 5 pixels or less. Spreading the fingers from 200 to 250 pixels at deltaTime
	/// 0.02 targets the current size minus 1, which zooms in. Hitting ZoomMin or ZoomMax clamps the
	/// target and resets the baseline.
	/// </summary>
	void CheckZoom()
	{
		//---------- distance ----------
		float distance = Vector2.Distance(InputsManager.Instance.InputScreen0.Position, InputsManager.Instance.InputScreen1.Position);	
		
		if (m_fingersDistance!=null)
		{
			if (Mathf.Abs(((float)m_fingersDistance)-distance)>5)
			{
				m_ignoreMoveTimer = 0.2f;
				//movement
				float delta = ((float)m_fingersDistance)-distance;
				
				float velocity = delta;
				
				m_zoomDestination = Camera.main.orthographicSize+velocity * Time.deltaTime;
		
				if (m_zoomDestination<ZoomMin)
				{ 
					m_zoomDestination = ZoomMin;
					m_fingersDistance = null;
				}
		
				if (m_zoomDestination>ZoomMax)
				{ 
					m_zoomDestination = ZoomMax;
					m_fingersDistance = null;
				}
   			}
		}
		else
		{
			m_fingersDistance = distance;
		}
	}
}
