// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenRotation, TweenColor, TweenAlpha) and this
// game's own (TweenGlobalPosition, TweenRotationGlobal, TweenTextValue, TweenWidth, TweenOrthoSize): they move, scale,
// rotate, colour and fade their object frame by frame in Update, after their delay, along their animationCurve.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	// PingPongOnce (game addition): forward, back, then stop.
	public enum Style { Once, Loop, PingPong, PingPongOnce }

	public Style style = Style.Once;
	public AnimationCurve animationCurve = DefaultCurve();
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;

	bool m_started;
	float m_startTime;
	float m_factor;
	float m_amountPerDelta = 1f;
	bool m_turned;

	static AnimationCurve DefaultCurve() => new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));

	public float amountPerDelta
	{
		get
		{
			float a = duration > 0f ? 1f / duration : 1000f;
			return m_amountPerDelta < 0f ? -a : a;
		}
	}

	public float tweenFactor
	{
		get => m_factor;
		set => m_factor = Mathf.Clamp01(value);
	}

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!m_started)
		{
			m_started = true;
			m_startTime = time + delay;
		}
		if (time < m_startTime) return;

		float step = amountPerDelta;
		m_factor += step * delta;
		if (style == Style.Loop)
		{
			if (m_factor > 1f) m_factor -= Mathf.Floor(m_factor);
		}
		else if (style == Style.PingPong || style == Style.PingPongOnce)
		{
			if (m_factor > 1f)
			{
				m_factor = 1f - (m_factor - Mathf.Floor(m_factor));
				m_amountPerDelta = -m_amountPerDelta;
				m_turned = true;
			}
			else if (m_factor < 0f)
			{
				if (style == Style.PingPongOnce && m_turned)
				{
					Finish(0f);
					return;
				}
				m_factor = -m_factor;
				m_factor -= Mathf.Floor(m_factor);
				m_amountPerDelta = -m_amountPerDelta;
			}
		}
		if (style == Style.Once && (duration == 0f || m_factor > 1f || m_factor < 0f)) Finish(Mathf.Clamp01(m_factor));
		else Sample(m_factor, false);
	}

	/// <summary>
	/// This only samples the end and disables the tweener. NGUI's UITweener also fires its
	/// onFinished delegates and sends callWhenFinished to eventReceiver, and this stub has no
	/// fields for either.
	/// </summary>
	void Finish(float factor)
	{
		m_factor = factor;
		Sample(m_factor, true);
		enabled = false;
	}

	public void Sample(float factor, bool isFinished)
	{
		// The clamped factor goes straight to animationCurve here. NGUI first reshapes it by the
		// tweener's method field (linear, ease in, ease out, bounce), which this stub lacks.
		float val = Mathf.Clamp01(factor);
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward)
	{
		m_amountPerDelta = forward ? Mathf.Abs(m_amountPerDelta) : -Mathf.Abs(m_amountPerDelta);
		m_turned = false;
		enabled = true;
	}

	// Back to the start of the way it plays, without waiting for the delay again.
	public void Reset()
	{
		m_started = false;
		m_turned = false;
		m_factor = m_amountPerDelta < 0f ? 1f : 0f;
		Sample(m_factor, false);
	}

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.m_started = false;
		comp.m_turned = false;
		comp.duration = duration;
		comp.m_factor = 0f;
		comp.m_amountPerDelta = 1f;
		comp.style = Style.Once;
		comp.animationCurve = DefaultCurve();
		comp.enabled = true;
		return comp;
	}

	protected static T Start<T>(T comp, float duration) where T : UITweener
	{
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float factor, bool isFinished) => transform.localPosition = from * (1f - factor) + to * factor;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		return Start(comp, duration);
	}
}

public class TweenGlobalPosition : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float factor, bool isFinished) => transform.position = from * (1f - factor) + to * factor;

	public static TweenGlobalPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenGlobalPosition comp = Begin<TweenGlobalPosition>(go, duration);
		comp.from = go.transform.position;
		comp.to = pos;
		return Start(comp, duration);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) => transform.localScale = from * (1f - factor) + to * factor;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		return Start(comp, duration);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;

	/// <summary>
	/// SlerpUnclamped lets a curve value outside 0 to 1 carry the rotation past from or to, whereas
	/// NGUI's TweenRotation uses Quaternion.Slerp, which clamps the factor.
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished) =>
		transform.localRotation = Quaternion.SlerpUnclamped(Quaternion.Euler(from), Quaternion.Euler(to), factor);

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = go.transform.localRotation.eulerAngles;
		comp.to = rot.eulerAngles;
		return Start(comp, duration);
	}
}

public class TweenRotationGlobal : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float factor, bool isFinished) =>
		transform.rotation = Quaternion.SlerpUnclamped(Quaternion.Euler(from), Quaternion.Euler(to), factor);

	public static TweenRotationGlobal Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotationGlobal comp = Begin<TweenRotationGlobal>(go, duration);
		comp.from = go.transform.rotation.eulerAngles;
		comp.to = rot.eulerAngles;
		return Start(comp, duration);
	}
}

// Colour goes to the first widget of the object or its children, else to its renderer's material.
public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	public Color color
	{
		get
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null) return w.color;
			Renderer r = GetComponent<Renderer>();
			return r != null && r.material != null ? r.material.color : Color.white;
		}
		set
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null) { w.color = value; return; }
			Renderer r = GetComponent<Renderer>();
			if (r != null && r.material != null) r.material.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) => color = from * (1f - factor) + to * factor;

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		return Start(comp, duration);
	}
}

// Alpha goes to the object's panel, else the first widget of the object or its children, else its renderer's material.
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	public float alpha
	{
		get
		{
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) return p.alpha;
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null) return w.alpha;
			Renderer r = GetComponent<Renderer>();
			return r != null && r.material != null ? r.material.color.a : 1f;
		}
		set
		{
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) { p.alpha = value; return; }
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null) { w.alpha = value; return; }
			Renderer r = GetComponent<Renderer>();
			if (r != null && r.material != null) { Color c = r.material.color; c.a = value; r.material.color = c; }
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) => alpha = from * (1f - factor) + to * factor;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		return Start(comp, duration);
	}
}

// Counts the object's label from one number to another, written with format.
public class TweenTextValue : UITweener
{
	public int from, to;
	public string format = "{0}";

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null) label.text = string.Format(format, Mathf.RoundToInt(from * (1f - factor) + to * factor));
	}

	public static TweenTextValue Begin(GameObject go, float duration, int from, int to, string format)
	{
		TweenTextValue comp = Begin<TweenTextValue>(go, duration);
		comp.from = from;
		comp.to = to;
		comp.format = format;
		return Start(comp, duration);
	}
}

public class TweenWidth : UITweener
{
	public int from, to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.width = Mathf.RoundToInt(from * (1f - factor) + to * factor);
	}

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
		comp.from = widget.width;
		comp.to = width;
		return Start(comp, duration);
	}
}

// The orthographic size of the object's camera.
public class TweenOrthoSize : UITweener
{
	public float from, to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null) cam.orthographicSize = from * (1f - factor) + to * factor;
	}

	public static TweenOrthoSize Begin(GameObject go, float duration, float size)
	{
		TweenOrthoSize comp = Begin<TweenOrthoSize>(go, duration);
		Camera cam = go.GetComponent<Camera>();
		comp.from = cam != null ? cam.orthographicSize : size;
		comp.to = size;
		return Start(comp, duration);
	}
}
