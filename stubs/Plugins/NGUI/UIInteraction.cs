// Stand-in for NGUI's event and layout parts (UICamera, UIButton, UIButtonMessage, UIGrid, UIDraggablePanel,
// UIDragPanelContents, UIPlayTween, UIButtonActivate, NGUITools), with this game's UICamera.DisableTouch and public UIButton.OnPress.
// UICamera, put on a scene's UI camera, also turns the first finger (or the mouse's first button) into presses: the
// collider of the camera's layer under it when it goes down gets OnPress(true), and OnPress(false) when it is lifted.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static GameObject s_hovered;
	static int s_press;

	// The object under the finger: the one a Click pressed, for as long as the finger that was down then stays down.
	public static GameObject hoveredObject
	{
		get => dispatching || (s_press == Input.pressCount && (Input.GetMouseButton(0) || Input.touchCount > 0)) ? s_hovered : null;
		set { s_hovered = value; s_press = Input.pressCount; }
	}
	// Game addition: input on the UI is switched off.
	public static bool DisableTouch;
	internal static bool dispatching;
	GameObject m_pressed;
	bool m_down;

	void Update()
	{
		bool down = Input.touchCount > 0 || Input.GetMouseButton(0);
		if (down && !m_down && !DisableTouch)
		{
			Vector3 at = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
			if (Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(at), out RaycastHit hit, Mathf.Infinity, 1 << gameObject.layer) && hit.collider.gameObject.activeInHierarchy)
			{
				m_pressed = hit.collider.gameObject;
				m_pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (!down && m_down && m_pressed != null)
		{
			m_pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			m_pressed = null;
		}
		m_down = down;
	}

	// Stand-in entry (not NGUI): a touch on the object, as UICamera reports one: OnHover, OnPress(true), OnPress(false)
	// and OnClick are sent to it (hoveredObject is it meanwhile, and after while a finger down then stays down). An inactive object, a disabled
	// button or collider, or DisableTouch stops it.
	public static bool Click(GameObject go)
	{
		if (DisableTouch || go == null || !go.activeInHierarchy) return false;
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && (!button.enabled || !button.isEnabled)) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		hoveredObject = go;
		dispatching = true;
		try
		{
			go.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			dispatching = false;
		}
		return true;
	}
}

// Activates (or deactivates) its target when clicked.
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick()
	{
		if (target != null) target.SetActive(state);
	}
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public bool isPressed { get; private set; }
	Color m_defaultColor = Color.white;

	// The colour of the button's widget at rest.
	public Color defaultColor
	{
		get => m_defaultColor;
		set
		{
			m_defaultColor = value;
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null) w.color = value;
		}
	}

	// Public in this game: called from code (the back key), a press is a full click on the button.
	public void OnPress(bool pressed)
	{
		if (!enabled || !isEnabled) return;
		isPressed = pressed;
		if (pressed && !UICamera.dispatching) UICamera.Click(gameObject);
	}
}

// How a scene ties a button to its handler: on the trigger, functionName is sent to target (or to this object).
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnClick()
	{
		if (trigger == Trigger.OnClick) Send();
	}

	void OnPress(bool isPressed)
	{
		if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send();
	}

	void Send()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		if (includeChildren) go.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	public static int SortByName(Transform a, Transform b) => string.Compare(a.name, b.name, System.StringComparison.Ordinal);

	void Start() => Reposition();

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// Lays the children out in cells, left to right then downwards (or the other way round when Vertical).
	public void Reposition()
	{
		List<Transform> list = transform.Cast<Transform>().Where(t => !hideInactive || t.gameObject.activeSelf).ToList();
		if (sorted) list.Sort(SortByName);
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public bool restrictWithinPanel = true;
	public UIScrollBar verticalScrollBar;
	public Vector3 momentum;
	Vector3 m_startPosition;
	Vector4 m_startClip;

	void Awake()
	{
		m_startPosition = transform.localPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) m_startClip = panel.clipRange;
	}

	// Back to where the panel started, its clipping too.
	public void ResetPosition()
	{
		momentum = Vector3.zero;
		transform.localPosition = m_startPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipRange = m_startClip;
	}

	public void StopPanel() => momentum = Vector3.zero;
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public bool includeChildren;
	public bool resetOnPlay;

	// Plays (forward or back) the tweens of the target that belong to tweenGroup.
	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (!go.activeInHierarchy) return;
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;
			if (resetOnPlay) tw.Reset();
			tw.Play(forward);
		}
	}
}

public static class NGUITools
{
	public static bool GetActive(GameObject go) => go != null && go.activeInHierarchy;

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		var child = new GameObject(typeof(T).Name);
		child.layer = go.layer;
		child.transform.parent = go.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;
		return child.AddComponent<T>();
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}
}
