/*
 * Tracks two screen inputs through a lazily created singleton. Update, run at most once per frame,
 * reads touches when any exist and the mouse buttons otherwise, then gives each InputScreen its
 * down state and position. InputScreen finds press and release edges by comparing with the
 * previous frame, and times how long the input has been held or released.
 */
using UnityEngine;

// Two screen inputs (first and second finger, or left and right mouse button), updated once a frame by the scene.
public class InputsManager
{
	public class InputScreen
	{
		public bool IsDown;
		public bool OnDown;
		public bool OnUp;
		public Vector2 Position;
		public Vector2 PressedPosition;
		public float PressedTimer;
		public float UnPressedTimer;

		// The input is held, or was released this frame.
		public bool IsUsed
		{
			get { return IsDown || OnUp; }
		}

		public void Reset()
		{
			OnDown = false;
			OnUp = false;
		}

		internal void Update(bool down, Vector2 position)
		{
			OnDown = down && !IsDown;
			OnUp = !down && IsDown;
			IsDown = down;
			if (down)
				Position = position;
			if (OnDown)
			{
				PressedPosition = position;
				PressedTimer = 0;
			}
			if (OnUp)
				UnPressedTimer = 0;
			// This runs after the timer reset, so a press's first frame already counts that
			// frame's deltaTime.
			if (down)
				PressedTimer += Time.deltaTime;
			else
				UnPressedTimer += Time.deltaTime;
		}
	}

	static InputsManager s_instance;

	public InputScreen InputScreen0 = new InputScreen();
	public InputScreen InputScreen1 = new InputScreen();

	int m_lastFrame = -1;

	public static InputsManager Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new InputsManager();
			return s_instance;
		}
	}

	public void Update()
	{
		// A second call in the same frame would find IsDown already set and clear OnDown, so
		// repeated calls are skipped.
		if (m_lastFrame == Time.frameCount)
			return;
		m_lastFrame = Time.frameCount;
		if (Input.touchCount > 0)
		{
			InputScreen0.Update(true, Input.GetTouch(0).position);
			InputScreen1.Update(Input.touchCount > 1, Input.touchCount > 1 ? Input.GetTouch(1).position : InputScreen1.Position);
		}
		else
		{
			Vector2 mouse = Input.mousePosition;
			InputScreen0.Update(Input.GetMouseButton(0), mouse);
			InputScreen1.Update(Input.GetMouseButton(1), mouse);
		}
	}

	public int GetRealTouchCount()
	{
		if (Input.touchCount > 0)
			return Input.touchCount;
		return (Input.GetMouseButton(0) ? 1 : 0) + (Input.GetMouseButton(1) ? 1 : 0);
	}
}
