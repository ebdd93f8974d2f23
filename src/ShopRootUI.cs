using System.Collections.Generic;
using UnityEngine;

// The shop window: its pages (children of Pages) are shown one at a time in its window, with the player's account.
public class ShopRootUI : MonoBehaviour
{
	public GameObject Window;
	public Transform Pages;
	public UILabel SoftCurrencyLabel;
	public UILabel HardCurrencyLabel;
	// What the shop tells the player (a purchase refused...).
	public UILabel MessageLabel;

	readonly List<GameObject> m_history = new List<GameObject>();

	public void ShowPage(string pageName)
	{
		if (!Window.activeSelf)
		{
			Window.SetActive(true);
			foreach (MenuDisableOtherTask task in GetComponents<MenuDisableOtherTask>())
				task.DisableOtherTasks();
		}
		ShowMessage(string.Empty);
		RefreshAccount();
		foreach (Transform page in Pages)
		{
			bool show = page.name == pageName;
			page.gameObject.SetActive(show);
			if (show)
				m_history.Add(page.gameObject);
		}
	}

	public void RefreshAccount()
	{
		if (GameTools.Player == null)
			return;
		SoftCurrencyLabel.text = ((int)GameTools.Player.Money).ToString();
		HardCurrencyLabel.text = GameTools.Player.HardCurrency.ToString();
	}

	public void ShowMessage(string key)
	{
		MessageLabel.text = key;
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
		Window.SetActive(false);
	}
}
