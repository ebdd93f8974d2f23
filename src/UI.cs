/*
 * A Unity singleton that moves the main orthographic camera after the current squad and draws
 * ground feedback lines for formation, cut and paste gestures. Awake builds the four VectorLines
 * and the helper managers, and Initialize must run afterwards to record the native resolution and
 * place the camera. Each Update ticks the input, kill-feedback and shoot managers, hides cut and
 * paste feedback when their timers run out, and eases the orthographic size toward the wanted
 * size. LateUpdate steers the camera around colliders on the "Camera" layer, and OnPostRender
 * redraws the line that AddPointToLine builds at 1-unit spacing.
 */
using System;
using System.Collections.Generic;
using TactileWars;
using UnityEngine;
using Vectrosity;

public class UI : MonoBehaviour
{
	private const float LineDistanceMin = 1f;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before Awake runs and after this
	/// component is destroyed.
	/// </summary>
	public static UI Instance;

	public GameObject CameraTarget;

	/// <summary>
	/// Camera goal used when ForceCameraPosition is set, and also on GameOver when
	/// GameHistoriesManager reports a capture-point game over.
	/// </summary>
	public Vector3 CameraForcedPosition;

	public bool ForceCameraPosition;

	/// <summary>
	/// Length in seconds of the scripted move in LateUpdate. A value at or below 0.001 makes the
	/// move jump straight to its end (t = 1).
	/// </summary>
	public float MoveDuration;

	public AnimationCurve MoveCurve;

	/// <summary>
	/// Speed, in units per second, at which this object is pushed along a CameraCollider's
	/// NormalDirection.
	/// </summary>
	public float pushFactor = 7f;

	public bool DrawRange;

	/// <summary>
	/// Added to every follow target in LateUpdate. The default is (10, 0, -10).
	/// </summary>
	public Vector3 CameraOffset = new Vector3(1f, 0f, -1f) * 10f;

	public FeedbackKillManager FeedbackKillManager;

	public GameObject Victory;

	public GameObject GameOver;

	public GameObject Scoring;

	public GameObject Warning;

	public float SelectionSize = 10f;

	public bool ShowUI;

	public GameObject TargetMove;

	public Material lineMaterial;

	public Material linePasteBlackMaterial;

	public Material linePasteMaterial;

	public GameObject AnchorTopLeft;

	public GameObject AnchorTopRight;

	public bool DisableCamera;
    
	public LineNormal LastLine;

	/// <summary>
	/// Reused every frame by RenderFormationLine, which refills it from m_currentLine instead of
	/// building a new LineNormal.
	/// </summary>
	private readonly LineNormal newLine = new LineNormal();

	/// <summary>
	/// Backing array of m_lineFormation. RenderFormationLine writes at most 380 of its 400 entries
	/// per frame.
	/// </summary>
	private readonly Vector3[] points = new Vector3[400];

	/// <summary>
	/// Starts at 0, so until SetCamSize is called Update eases the size from 0 toward
	/// m_wantedCamSize (40).
	/// </summary>
	private float m_camSize;

	private float m_wantedCamSize = 40f;

	private Vector3 m_cameraInitialPosition;

	private float m_currentMoveTimer;

	/// <summary>
	/// Created on the first ShowPaste, then only toggled active.
	/// </summary>
	private GameObject m_pasteArrow;

	private Vector3 velocity = default(Vector3);

	public LineNormal CurrentLine
	{
		get
		{
			return m_currentLine;
		}
	}

	private int m_baseXReso;

	private int m_baseYReso;

	private int m_cameraLayer;

	/// <summary>
	/// Ground-to-camera offset. LateUpdate subtracts it from the camera position to get the
	/// position being followed.
	/// </summary>
	private Vector3 m_cameraOffset;

	private Vector3 m_cameraTargetPosition;

	private LineNormal m_currentLine;

	/// <summary>
	/// Counts down in Update. ShowCut sets it to 1 second, and the cut line hides once it drops
	/// below zero.
	/// </summary>
	private float m_cutTimer;

	private InputsGameplay m_inputsGameplay;

	private InputsManager m_inputsManager;

	private LineNormal.LinePointNormal m_lastPos;

	private VectorLine m_lineCut;

	private VectorLine m_lineFormation;

	private VectorLine m_linePaste;

	private VectorLine m_linePasteBlack;

	private float m_lineUpdateTimer;

	/// <summary>
	/// ShowPaste sets only 0.02 s, so the paste lines stay visible only while ShowPaste keeps being
	/// called every frame or so.
	/// </summary>
	private float m_pasteTimer;

	private float m_projXFactor;

	private float m_projYFactor;

	private int m_resoXDivider;

	private int m_resoYDivider;

	private List<TactileWars.Button> m_screenButton;

	private SoldiersManager m_squadsManager;

	private List<TactileWars.Button> m_worldButtons;

	private ShootManager m_shootManager;

	private float m_gaugePulseTimer;

	internal List<TactileWars.Button> WorldButtons
	{
		get
		{
			return m_worldButtons;
		}
	}

	internal List<TactileWars.Button> ScreenButtons
	{
		get
		{
			return m_screenButton;
		}
	}

	internal InputsGameplay InputsGameplay
	{
		get
		{
			return m_inputsGameplay;
		}
	}

	public Camera CameraUI { get; set; }

	public bool ClassicCamMoveInCinematic { get; set; }

	private void OnDestroy()
	{
		Instance = null;
		this.m_shootManager.Destroy();
	}

	private void Awake()
	{
		Instance = this;
		CameraShake.IsActive = false;
		ShowUI = false;

		this.m_currentLine = new LineNormal();
		this.m_lastPos = default(LineNormal.LinePointNormal);
		this.m_squadsManager = (UnityEngine.Object.FindObjectOfType(typeof(SoldiersManager)) as SoldiersManager);
		if (this.m_squadsManager == null)
		{
			Logger.LogError("No SoldierManagerFound", LogLevel.Error, "NONE");
		}
		this.m_inputsManager = InputsManager.Instance;
		this.m_inputsGameplay = new InputsGameplay();
		// When no material is assigned, a plain colored material is built from inline shader
		// source.
		if (this.lineMaterial == null)
		{
			this.CreateLineMaterial();
		}
		// Shares the points array, so RenderFormationLine fills it in place and picks the drawn
		// range with drawStart and drawEnd.
		this.m_lineFormation = new VectorLine("LineFormation", this.points, this.lineMaterial, 0.85f, LineType.Discrete);
		this.m_lineFormation.joins = Joins.None;
		this.m_lineFormation.Draw3D();
		this.m_lineCut = new VectorLine("LineCut", new Vector3[2], this.lineMaterial, 0.85f, LineType.Discrete);
		this.m_lineCut.joins = Joins.None;
		this.m_lineCut.Draw3D();
		this.m_linePaste = new VectorLine("LinePaste", new Vector3[2], this.linePasteMaterial, 2.8f, LineType.Discrete);
		this.m_linePaste.continuousTexture = true;
		this.m_linePaste.joins = Joins.None;
		this.m_linePaste.Draw3D();
		// The colored paste line sits at y 0.25, above the black one at 0.05, so the black line
		// shows only where it extends past the colored one.
		this.m_linePaste.vectorObject.transform.position = new Vector3(0f, 0.25f, 0f);
		this.m_linePasteBlack = new VectorLine("LinePasteBlack", new Vector3[2], this.linePasteBlackMaterial, 2.8f, LineType.Discrete);
		this.m_linePasteBlack.continuousTexture = true;
		this.m_linePasteBlack.joins = Joins.None;
		this.m_linePasteBlack.Draw3D();
		this.m_linePasteBlack.vectorObject.transform.position = new Vector3(0f, 0.05f, 0f);
        
		// Bitmask with only the "Camera" layer set, used to filter every sphere cast in
		// LateUpdate.
		this.m_cameraLayer = 1 << LayerMask.NameToLayer("Camera");
		this.FeedbackKillManager = new FeedbackKillManager();
		this.m_shootManager = new ShootManager();
		this.m_worldButtons = new List<TactileWars.Button>();
		this.m_screenButton = new List<TactileWars.Button>();

		// Needs a scene object named "CameraUI" that has a Camera component.
		this.CameraUI = GameObject.Find("CameraUI").GetComponent<Camera>();
		this.ClassicCamMoveInCinematic = false;

		Precache();
	}

	private void Precache()
	{
		Resources.Load("Feedbacks/Warning");
		Resources.Load("Prisonner");
	}

	public void Initialize()
	{
		// Records the native resolution before ResetResolution divides it (both dividers are 1
		// here).
		this.m_baseXReso = Screen.width;
		this.m_baseYReso = Screen.height;

		this.ResetResolution();
		this.m_inputsGameplay.Initialize();
		this.m_inputsGameplay.CanDivide = GlobalsVariables.DividEnable;

		// Places the camera 100 units back along its forward axis from the ground point under the
		// screen center.
		Camera.main.transform.position = this.ComputeWorldPos(this.ScreenCenter()) - Camera.main.transform.forward * 100f;
		// On the first call m_cameraOffset is still zero, so it becomes the camera position just
		// set.
		this.m_cameraOffset = Camera.main.transform.position - this.m_cameraOffset;
		this.FeedbackKillManager.Initialize();
		this.m_shootManager.Initialize();
	}

	private void Update()
	{
		// Debug keys: F5 pauses the editor, Delete halves the time scale and Insert doubles it.
		if (Input.GetKeyDown(KeyCode.F5))
		{
			Debug.Break();
		}
		if (Input.GetKeyDown(KeyCode.Delete))
		{
			Time.timeScale /= 2f;
		}
		if (Input.GetKeyDown(KeyCode.Insert))
		{
			Time.timeScale *= 2f;
		}
		this.m_cutTimer -= Time.deltaTime;
		if (this.m_cutTimer < 0f)
		{
			this.m_lineCut.active = false;
		}
		this.m_pasteTimer -= Time.deltaTime;
		if (this.m_pasteTimer < 0f)
		{
			this.m_linePaste.active = false;
			this.m_linePasteBlack.active = false;
			if (this.m_pasteArrow != null)
			{
				this.m_pasteArrow.SetActive(false);
			}
		}
		this.m_inputsManager.Update();
		this.m_inputsGameplay.Update();
		this.FeedbackKillManager.Update();
		this.m_shootManager.Update();

		// Closes the gap by difference × deltaTime each frame, which approaches the target ever
		// more slowly. It snaps only if that step would overshoot. Example: size 30, wanted 40, dt
		// 0.02 gives a step of 0.2, so the size becomes 30.2.
		if (Math.Abs(this.m_wantedCamSize - this.m_camSize) > 0.0001f)
		{
			float sizeDifference = this.m_wantedCamSize - this.m_camSize;
			float sizeStep = Mathf.Abs(sizeDifference * Time.deltaTime);
			if (sizeStep < Math.Abs(sizeDifference))
			{
				this.m_camSize += sizeDifference * Time.deltaTime;
			}
			else
			{
				this.m_camSize = this.m_wantedCamSize;
			}
			this.SetCameraProjection();
		}
	}

	private void LateUpdate()
	{
		// No camera movement while a shake runs, while disabled, or without a current squad.
		if (CameraShake.IsActive || DisableCamera)
		{
			return;
		}
		if (this.m_squadsManager.CurrentSquad == null)
		{
			return;
		}
		// By default the target is the camera's own flattened position. In state 0 this is used
		// unless ForceCameraPosition is set.
		Vector3 targetPosition = Camera.main.transform.position;
		targetPosition.y = 0f;
		if (ClassicGameplay.Instance.State != 0)
		{
			if (ClassicGameplay.Instance.State == ClassicGameplay.GameState.GameOver && GameHistoriesManager.Instance.ContainsCapturePointGameOver())
			{
				targetPosition = this.CameraForcedPosition;
			}
			else
			{
				Vector3 centerOfMass = this.m_squadsManager.CurrentSquad.CenterOfMass;
				targetPosition = this.m_squadsManager.CurrentSquad.ComputeCenterOfDestination();
				float distanceToDestination = Vector3.Distance(centerOfMass, targetPosition);
				// Keeps the target within 30 units of the squad. Example: center at (0,0,0) and
				// destination at (50,0,0) gives a target of (30,0,0).
				if (distanceToDestination > 30f)
				{
					Vector3 normalized = (targetPosition - centerOfMass).normalized;
					targetPosition = centerOfMass + normalized * 30f;
				}
			}
		}
		if (this.ForceCameraPosition)
		{
			targetPosition = this.CameraForcedPosition;
		}
		float distance;
		Vector3 currentPosition = Camera.main.transform.position - this.m_cameraOffset;
		targetPosition += this.CameraOffset;
		Vector3 toTarget = targetPosition - currentPosition;
		toTarget.y = 0f;
		distance = toTarget.magnitude;
		// Starts one unit behind currentPosition with a cast length of distance, so the cast ends
		// one unit short of the target.
		UnityEngine.Ray ray = new UnityEngine.Ray(currentPosition - toTarget.normalized, toTarget);
		RaycastHit[] hits = Physics.SphereCastAll(ray, 0.2f, distance, this.m_cameraLayer);
		if (hits.Length > 0)
		{
			RaycastHit closestHit = UI.GetClosestHit(hits);
			Vector3 point = closestHit.point + closestHit.normal * 0.2f;
			CameraCollider cameraCollider = closestHit.transform.GetComponent<CameraCollider>();
			// When the collider's NormalDirection opposes the hit normal, this object is pushed
			// away and the target stays unchanged.
			if (cameraCollider != null && Vector3.Dot(cameraCollider.NormalDirection, closestHit.normal) < 0f)
			{
				base.transform.position += this.pushFactor * cameraCollider.NormalDirection * Time.deltaTime;
			}
			else
			{
				// Otherwise the target is moved along the hit normal by its distance from the
				// offset hit point, so it slides off the blocking surface.
				distance = Mathf.Abs(Vector3.Dot(closestHit.normal, targetPosition - point));
				targetPosition += closestHit.normal * distance;
				toTarget = targetPosition - currentPosition;
				toTarget.y = 0f;
				distance = toTarget.magnitude;
				Vector3 normalized = toTarget.normalized;
				// A short 2-unit probe around the current position. If it hits, the target is
				// pulled back 0.2 before the hit point.
				ray = new UnityEngine.Ray(currentPosition - normalized, 2f * normalized);
				hits = Physics.SphereCastAll(ray, 0.2f, 2f, this.m_cameraLayer);
				if (hits.Length > 0)
				{
					closestHit = UI.GetClosestHit(hits);
					targetPosition = closestHit.point - toTarget.normalized * 0.2f;
				}
				toTarget = targetPosition - currentPosition;
				toTarget.y = 0f;
				distance = toTarget.magnitude;
				ray = new UnityEngine.Ray(currentPosition - toTarget.normalized, toTarget);
				hits = Physics.SphereCastAll(ray, 0.2f, distance, this.m_cameraLayer);
				if (hits.Length > 0)
				{
					closestHit = UI.GetClosestHit(hits);
					targetPosition = closestHit.point + closestHit.normal * 0.2f;
				}
				toTarget = targetPosition - currentPosition;
				toTarget.y = 0f;
				distance = toTarget.magnitude;
				ray = new UnityEngine.Ray(currentPosition - toTarget.normalized, toTarget);
				hits = Physics.SphereCastAll(ray, 0.2f, distance, this.m_cameraLayer);
				// Still blocked after three adjustments, so the camera stays where it is this
				// frame.
				if (hits.Length > 0)
				{
					targetPosition = currentPosition;
					toTarget = Vector3.zero;
					distance = 0f;
					Logger.LogError("mmmm", LogLevel.Error, "NONE");
				}
			}
		}
		if (toTarget.magnitude > 0f)
		{
			toTarget.Normalize();
		}
		// Moves about twice the remaining distance per second. Example: distance 10 and dt 0.02
		// give a step of 0.4. When the remaining distance is within one step, the else branch
		// snaps to the target while keeping the camera height.
		float maxStep = distance * Time.deltaTime * 2f;
		// In state 0, unless ClassicCamMoveInCinematic is set, the camera moves only during a
		// forced move. It goes along MoveCurve from the position stored by
		// InitialiseCameraMovement. Example: MoveDuration 2 and timer 1 give t = 0.5.
		if (ClassicGameplay.Instance.State == 0 && !this.ClassicCamMoveInCinematic)
		{
			if (!this.ForceCameraPosition)
			{
				return;
			}
			float t = 1f;
			if (Math.Abs(this.MoveDuration) > 0.001f)
			{
				t = Mathf.Clamp(this.m_currentMoveTimer / this.MoveDuration, 0f, 1f);
			}
			targetPosition = this.CameraForcedPosition + this.m_cameraOffset;
			Vector3 position = this.m_cameraInitialPosition + (targetPosition - this.m_cameraInitialPosition) * this.MoveCurve.Evaluate(t);
			this.m_currentMoveTimer += Time.deltaTime;
			position.y = Camera.main.transform.position.y;
			Camera.main.transform.position = position;
		}
		else if (distance > maxStep)
		{
			Camera.main.transform.position += maxStep * toTarget;
		}
		else
		{
			Camera.main.transform.position = new Vector3(targetPosition.x + this.m_cameraOffset.x, Camera.main.transform.position.y, targetPosition.z + this.m_cameraOffset.z);
		}
	}

	/// <summary>
	/// Call this before a forced move. It sets the start point and restarts the timer that
	/// LateUpdate advances.
	/// </summary>
	public void InitialiseCameraMovement()
	{
		this.m_cameraInitialPosition = Camera.main.transform.position;
		this.m_currentMoveTimer = 0f;
	}

	private void CheckCameraCollision()
	{
		Vector3 rayOrigin = this.CameraTarget.transform.position + Vector3.up * 10f;
		Vector3 direction = -Vector3.up;
		foreach (RaycastHit raycastHit in Physics.RaycastAll(rayOrigin, direction, 100f))
		{
			CameraCollider cameraCollider = raycastHit.transform.GetComponent<CameraCollider>();
			if (cameraCollider != null)
			{
				base.transform.position += this.pushFactor * cameraCollider.NormalDirection * Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// The array must not be empty, because hits[0] is read first. Every caller checks Length &gt;
	/// 0 before calling.
	/// </summary>
	public static RaycastHit GetClosestHit(RaycastHit[] hits)
	{
		float closestDistance = float.MaxValue;
		RaycastHit closestHit = hits[0];
		foreach (RaycastHit hit in hits)
		{
			if (hit.distance < closestDistance)
			{
				closestDistance = hit.distance;
				closestHit = hit;
			}
		}
		return closestHit;
	}

	private void UpdateCameraTarget()
	{
		if (this.m_squadsManager.CurrentSquad == null)
		{
			return;
		}
		Vector3 centerOfMass = this.m_squadsManager.CurrentSquad.CenterOfMass;
		Vector3 screenCenterOfMass = Camera.main.WorldToScreenPoint(centerOfMass);
		Vector3 targetPosition = this.m_squadsManager.CurrentSquad.ComputeCenterOfDestination() * 4f + this.m_squadsManager.CurrentSquad.CenterOfMass;
		targetPosition /= 5f;
		this.SetCameraTarget(targetPosition);
	}

	/// <summary>
	/// Starts a fresh line at the ground point under the mouse, with zero distance from a previous
	/// point.
	/// </summary>
	public void InitLine()
	{
		this.m_currentLine.Clear();
		this.m_lastPos.DistanceFromPrevious = 0f;
		this.m_lastPos.Position = this.ComputeMouseWorld();
		this.m_currentLine.AddPoint(this.m_lastPos);
	}

	public void HideLine()
	{
		this.m_lineFormation.active = false;
	}

	/// <summary>
	/// Adds points every 1 unit along the segment from m_lastPos. The remainder carries over
	/// because m_lastPos becomes the last inserted point, not the input position. Example: last
	/// point at x 0 and input at x 3.5 add points at 1, 2 and 3, and 0.5 waits for the next call. A
	/// distance of 1 or less adds nothing.
	/// </summary>
	private void TryToAddPoint(Vector3 position)
	{
		float distance = this.m_lastPos.Distance(ref position);
		if (distance > 1f)
		{
			Vector3 direction = position - this.m_lastPos.Position;
			direction.Normalize();
			Vector3 startPosition = this.m_lastPos.Position;
			int pointCount = (int)(distance / 1f);
			for (int i = 0; i < pointCount; i++)
			{
				this.m_lastPos.DistanceFromPrevious = 1f;
				this.m_lastPos.Position = startPosition + direction * (float)(i + 1) * 1f;
				this.m_currentLine.AddPoint(this.m_lastPos);
			}
		}
	}

	/// <summary>
	/// The first point is stored exactly as given. Later points go through the 1-unit resampling.
	/// </summary>
	public void AddPointToLine(Vector3 position)
	{
		if (this.m_currentLine.PointCount == 0)
		{
			this.m_lastPos.DistanceFromPrevious = 0f;
			this.m_lastPos.Position = position;
			this.m_currentLine.AddPoint(this.m_lastPos);
		}
		else
		{
			this.TryToAddPoint(position);
		}
	}

	/// <summary>
	/// Only clears the data. HideLine hides the drawn line separately.
	/// </summary>
	public void ResetLine()
	{
		this.m_currentLine.Clear();
	}

	private void CreateLineMaterial()
	{
		if (this.lineMaterial == null)
		{
			this.lineMaterial = new Material("Shader \"Lines/Colored \" {Properties { _Color (\"Main Color\", Color) = (1,1,1,0) } SubShader { Pass {     Lighting Off ZWrite On Cull Off Fog { Mode Off }     ZTest  LEqual    Blend Off     Color [_Color] } } }");
			this.lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			this.lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	/// <summary>
	/// Shows a dashed line for 1 second. After SpreadPoints(1f), every index divisible by 3 starts
	/// a dash from point i to point i+2. Example: with 10 points the dashes are 0–2, 3–5 and 6–8.
	/// </summary>
	public void ShowCut(Vector3 start, Vector3 end)
	{
		this.m_cutTimer = 1f;
		LineNormal lineNormal = new LineNormal();
		lineNormal.AddPoint(start);
		lineNormal.AddPoint(end);
		lineNormal.SpreadPoints(1f);
		List<Vector3> cutPoints = new List<Vector3>();
		for (int i = 0; i + 2 < lineNormal.PointCount - 1; i++)
		{
			if (i % 3 == 0)
			{
				Vector3 position = lineNormal.GetPosition(i);
				position.y = 0f;
				Vector3 normal = lineNormal.GetPoint(i).Normal;
				normal.y = 0f;
				normal.Normalize();
				Vector3 nextPosition = lineNormal.GetPosition(i + 2);
				nextPosition.y = 0f;
				Vector3 nextNormal = lineNormal.GetPoint(i + 2).Normal;
				nextNormal.y = 0f;
				nextNormal.Normalize();
				cutPoints.Add(position);
				cutPoints.Add(nextPosition);
			}
		}
		this.m_lineCut.active = true;
		this.m_lineCut.Resize(cutPoints.ToArray());
		this.m_lineCut.Draw3DFlat(0.3f);
	}

	/// <summary>
	/// Both lines are flattened to y 0 and end 8 units short of end. The colored line stops 0.5
	/// before that point and the black one stops 2.16 before it. The arrow sits at the shortened
	/// end.
	/// </summary>
	public void ShowPaste(Vector3 start, Vector3 end)
	{
		start.y = 0f;
		end.y = 0f;
		this.m_pasteTimer = 0.02f;
		this.m_linePaste.active = true;
		Vector3 direction = (end - start).normalized;
		end -= direction * 8f;
		Vector3[] points = new Vector3[]
		{
			start,
			end - direction * 0.5f
		};
		this.m_linePaste.Resize(points);
		this.m_linePaste.Draw3DFlat(0.05f);
		this.m_linePaste.SetColor(GameTools.PlayerColor);
		this.m_linePasteBlack.active = true;
		points = new Vector3[]
		{
			start,
			end - direction * 2.16f
		};
		this.m_linePasteBlack.Resize(points);
		this.m_linePasteBlack.Draw3DFlat(0.05f);
		if (this.m_pasteArrow == null)
		{
			this.m_pasteArrow = (UnityEngine.Object.Instantiate(Resources.Load("Feedbacks/PasteArrow"), end + direction * 2f, Quaternion.identity) as GameObject);
			this.m_pasteArrow.transform.GetChild(0).GetComponent<exSprite>().color = GameTools.PlayerColor;
		}
		else
		{
			this.m_pasteArrow.SetActive(true);
		}
		// The yaw is Atan2(x, z) minus π/2, converted to degrees. Example: direction (0,0,1) gives
		// 0 − π/2, which is −90°.
		float angle = Mathf.Atan2(direction.x, direction.z) - 1.57079637f;
		this.m_pasteArrow.transform.position = end + new Vector3(0f, 0.06f, 0f);
		this.m_pasteArrow.transform.rotation = Quaternion.Euler(0f, angle * 57.29578f, 0f);
		this.m_lineFormation.active = false;
	}

	/// <summary>
	/// Unity calls this after the camera on this object renders, so the formation line is rebuilt
	/// every frame.
	/// </summary>
	private void OnPostRender()
	{
		this.RenderFormationLine();
	}

    /// <summary>
	/// Modifie la LineFormation
	/// </summary>
	private void RenderFormationLine()
	{
		if (this.m_currentLine != null && this.m_currentLine.PointCount > 1)
		{
			int pointCount = 0;
            newLine.Initialize(this.m_currentLine);
            // Same dash pattern as ShowCut: a pair (i, i+2) for every index divisible by 3. A line
            // needs at least 4 points to produce a dash.
            for (int i = 0; i + 2 < this.newLine.PointCount - 1; i++)
            {
                if (i % 3 == 0)
				{
					Vector3 position = this.newLine.GetPosition(i);
					position.y = 0f;
					Vector3 normal = this.newLine.GetPoint(i).Normal;
					normal.y = 0f;
					normal.Normalize();
					Vector3 nextPosition = this.newLine.GetPosition(i + 2);
					nextPosition.y = 0f;
					Vector3 nextNormal = this.newLine.GetPoint(i + 2).Normal;
					nextNormal.y = 0f;
					nextNormal.Normalize();
					this.points[pointCount++] = position;
					this.points[pointCount++] = nextPosition;
					// Stops at 380 entries so that writing two per dash never runs past the
					// 400-entry array.
					if (pointCount >= 380)
					{
						break;
					}
				}
			}
			this.m_lineFormation.active = true;
			this.m_lineFormation.drawStart = 0;
			// Limits drawing to the entries written this frame. Older entries further along the
			// array are ignored.
			this.m_lineFormation.drawEnd = pointCount - 1;
			this.m_lineFormation.Draw3DFlat(0.3f);
		}
	}

	/// <summary>
	/// Intersects the camera ray with the ground plane y = 0 and lifts the result by 0.1. If the
	/// ray misses the plane, it returns the screen coordinates unchanged.
	/// </summary>
	public Vector3 ComputeWorldPos(Vector3 screenPos)
	{
		Plane plane = new Plane(Vector3.up, 0f);
		UnityEngine.Ray ray = Camera.main.ScreenPointToRay(screenPos);
		float distance;
		if (plane.Raycast(ray, out distance))
		{
			return ray.origin + distance * ray.direction + 0.1f * Vector3.up;
		}
		return screenPos;
	}

	private Vector3 ComputeMouseWorld()
	{
		return this.ComputeWorldPos(Input.mousePosition);
	}

	public Vector3 ComputeScreenPosition(Vector3 worldPosition)
	{
		return Camera.main.WorldToScreenPoint(worldPosition);
	}

	/// <summary>
	/// Uses integer division, so odd sizes round down. Example: a width of 1281 gives 640.
	/// </summary>
	private Vector2 ScreenCenter()
	{
		return new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2));
	}

	/// <summary>
	/// Averages the units' x and z and leaves y at 0. With no squad, or an empty one, it returns
	/// the previous target unchanged.
	/// </summary>
	public Vector3 ShowCurrentSquad()
	{
		if (this.m_squadsManager.CurrentSquad != null && this.m_squadsManager.CurrentSquad.Count > 0)
		{
			this.m_cameraTargetPosition = Vector3.zero;
			foreach (Unit unit in this.m_squadsManager.CurrentSquad.Units)
			{
				this.m_cameraTargetPosition.x = this.m_cameraTargetPosition.x + unit.Position.x;
				this.m_cameraTargetPosition.z = this.m_cameraTargetPosition.z + unit.Position.z;
			}
			this.m_cameraTargetPosition /= (float)this.m_squadsManager.CurrentSquad.Count;
		}
		return this.m_cameraTargetPosition;
	}

	/// <summary>
	/// When GetScreenRation returns 0, the size grows by 2, capped at 35 (30 becomes 32, 34 becomes
	/// 35). Setting both the current and wanted size skips the easing in Update.
	/// </summary>
	public void SetCamSize(float size)
	{
		if (GameTools.GetScreenRation() == 0)
		{
			size += 2f;
			size = Mathf.Min(size, 35f);
		}
        this.m_camSize = size;
		this.m_wantedCamSize = size;
		this.SetCameraProjection();
	}

	/// <summary>
	/// Sets only the wanted size, so Update eases toward it, with the same screen-ratio adjustment
	/// as SetCamSize.
	/// </summary>
	internal void FadeCamSize(float value)
	{
		if (GameTools.GetScreenRation() == 0)
		{
			value += 2f;
			value = Mathf.Min(value, 35f);
		}
		this.m_wantedCamSize = value;
	}

	public void SetCameraTarget(Vector3 position)
	{
		this.m_cameraTargetPosition = position;
	}

	/// <summary>
	/// Shifts the camera in x and z by the gap between position and the ground point under the
	/// screen center, keeping its height.
	/// </summary>
	public void SetCameraPosition(Vector3 position)
	{
		this.m_cameraTargetPosition = position + this.CameraOffset;
		Vector3 screenCenterWorld = this.ComputeWorldPos(this.ScreenCenter());
		Vector3 delta = position - screenCenterWorld;
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x + delta.x, Camera.main.transform.position.y, Camera.main.transform.position.z + delta.z);
	}

	/// <summary>
	/// Dividers of 1 restore the native resolution recorded in Initialize.
	/// </summary>
	private void ResetResolution()
	{
		this.m_resoXDivider = (this.m_resoYDivider = 1);
		this.m_projXFactor = (this.m_projYFactor = 1f);
		this.SetResolution();
	}

	private void SetResolution()
	{
		Screen.SetResolution(this.m_baseXReso / this.m_resoXDivider, this.m_baseYReso / this.m_resoYDivider, true);
		this.SetCameraProjection();
	}

	/// <summary>
	/// Needs a Camera on this same GameObject, reached through the component's camera property.
	/// </summary>
	private void SetCameraProjection()
	{
		base.camera.orthographicSize = this.m_camSize;
	}

	public void SimulateClicOnGround(Vector3 position)
	{
		this.m_inputsGameplay.SimulateClic(position);
	}

	/// <summary>
	/// Spawns the prefab with a fixed 30°/45° rotation. It then sets the screen position on a
	/// ScreenSprite found on the root or, failing that, on a child.
	/// </summary>
	public static GameObject InstanciateSpriteUI(string prefabName, Vector2 position)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load(prefabName), Vector3.zero, Quaternion.Euler(30f, 45f, 0f)) as GameObject;
		ScreenSprite screenSprite = gameObject.GetComponent<ScreenSprite>();
		if (screenSprite == null)
		{
			screenSprite = gameObject.GetComponentInChildren<ScreenSprite>();
		}
		screenSprite.Position = position;
		return gameObject;
	}

	/// <summary>
	/// Pooled variant. It looks for the ScreenSprite on the spawned root only.
	/// </summary>
	public static GameObject InstanciatePooledSpriteUI(string prefabName, Vector2 position)
	{
		GameObject gameObject = PoolManager.Spawn(prefabName, Vector3.zero, Quaternion.Euler(30f, 45f, 0f));
		gameObject.GetComponent<ScreenSprite>().Position = position;
		return gameObject;
	}
}
