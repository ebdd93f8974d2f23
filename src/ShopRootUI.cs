using System.Collections.Generic;
using UnityEngine;

// The shop window: its pages (children) are shown one at a time.
public class ShopRootUI : MonoBehaviour
{
	readonly List<GameObject> m_history = new List<GameObject>();

	public void ShowPage(string pageName)
	{
		foreach (Transform page in transform)
		{
			bool show = page.name == pageName;
			page.gameObject.SetActive(show);
			if (show)
				m_history.Add(page.gameObject);
		}
	}

	// Back to the page shown before; the shop closes when there is none.
	public void OnPreviousPressed()
	{
		if (m_history.Count > 0)
			m_history.RemoveAt(m_history.Count - 1);
		if (m_history.Count == 0)
		{
			Close();
			return;
		}
		GameObject previous = m_history[m_history.Count - 1];
		m_history.RemoveAt(m_history.Count - 1);
		ShowPage(previous.name);
	}

	public void Close()
	{
		m_history.Clear();
		foreach (ShopCurrencyPageListener listener in GetComponents<ShopCurrencyPageListener>())
			listener.OnClose();
		gameObject.SetActive(false);
	}
}
