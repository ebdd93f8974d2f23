using UnityEngine;

// The on/off look of a toggle button of the options menu.
public class ToogleButtonVisual : MonoBehaviour
{
	public GameObject OnVisual;
	public GameObject OffVisual;

	bool m_on;

	public bool IsOn()
	{
		return m_on;
	}

	public void Toogle()
	{
		SetState(!m_on, false);
	}

	public void SetState(bool on, bool immediate)
	{
		m_on = on;
		if (OnVisual != null)
			OnVisual.SetActive(on);
		if (OffVisual != null)
			OffVisual.SetActive(!on);
		if (!immediate)
			GenericTool.TweenBumpBounce(gameObject, 0.15f, 1f, 0.9f);
	}
}
