/*
 * Drives a pulsing arrow at one side of a scrolling grid that fades in while grid items are hidden
 * on that side. Start places the arrow inside its parent sprite according to Side, Anchor and
 * Offset, then lifts it by an amount that depends on the loaded level. Each Update advances a
 * timer shared by all instances and rebuilds the cached list of selectable grid children when the
 * count changes. It then scans that list for a hidden item that still has a visible item after it
 * in the arrow's direction. The sprite alpha pulses between MinAlpha and MinAlpha + Amplitude only
 * while that scan succeeds, and is otherwise zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowBarBehavior : MonoBehaviour {
	
	public SideType		Side;
	public float		Offset = 15f;
	public float		Amplitude = 0.1f;
	public float		MinAlpha = 0.3f;
	public float		Period = 1f;
	public Transform	Grid;

	public DraggableType	Type;
	public bool				Sorted = true;
	public AnchorType		Anchor;

	
	UISprite		m_sprite;
	
	bool			m_enabled = false;
	/// <summary>
	/// Static, so every instance reads and advances the same timer and all arrows pulse in step;
	/// each active instance adds to it in its own Update.
	/// </summary>
	static float	s_timer = 0f;
	static float	s_alpha = 0f;

	List<Transform>	m_childCachedList;

	public enum SideType
	{
		Left,
		Right
	}

	public enum DraggableType {
		ItemSelector,
		MercenarySelector,
	}

	public enum AnchorType {
		Left,
		Bottom,
	}

	/// <summary>
	/// For example, with a parent width of 400 and Offset 15, Right with Bottom anchoring gives x =
	/// 400 * 0.5 - 15 = 185, and Left with Bottom gives x = -185.
	/// </summary>
	void Start ()
	{
		if (Side == SideType.Right) {
			float borderWidth	= transform.parent.GetComponent<UISprite>().width;
			float borderHeight	= transform.parent.GetComponent<UISprite>().height;

			if (Anchor == AnchorType.Left) {
				transform.localPosition = new Vector3(borderWidth - Offset, 0f, 0f);
			} else if (Anchor == AnchorType.Bottom) {
				transform.localPosition = new Vector3(borderWidth * 0.5f - Offset, borderHeight * 0.5f, 0f);
			}
		} else {
			float borderWidth	= transform.parent.GetComponent<UISprite>().width;
			float borderHeight	= transform.parent.GetComponent<UISprite>().height;

			if (Anchor == AnchorType.Left) {
				transform.localPosition = new Vector3(Offset, 0f, 0f);
			} else if (Anchor == AnchorType.Bottom) {
				transform.localPosition = new Vector3(-borderWidth * 0.5f + Offset, borderHeight * 0.5f, 0f);
			}
		}

		// A smaller vertical lift is used in the level named "CreationMap" than in every other
		// level.
		if (Application.loadedLevelName == "CreationMap") {
			transform.localPosition += new Vector3(0f, 1.27f, 0f);
		} else {
			transform.localPosition += new Vector3(0f, 2.5f, 0f);
		}
		m_sprite		= GetComponent<UISprite>();
		s_alpha	= MinAlpha;
		UpdateColorAlpha(0.0f);
	}

	void UpdateGridItemsList() {
		// Rebuilt only when the grid's child count differs from the cached count, so activating or
		// hiding a child without changing the count keeps the previous list.
		if (m_childCachedList == null || m_childCachedList.Count != Grid.childCount) {
			m_childCachedList = new List<Transform>();
			for (int i = 0; i < Grid.childCount; i++) {
				// Unselectable
				if (i == 0 || i == Grid.childCount - 1) {
					continue;
				}
				Transform child = Grid.GetChild(i);
				if (child != null && NGUITools.GetActive(child.gameObject)) {
					m_childCachedList.Add(child);
				}
			}

			if (Sorted) {
				m_childCachedList.Sort(UIGrid.SortByName);
			}
		}
	}

	/// <summary>
	/// For each hidden item it walks from the next index in steps of side (+1 or -1) and returns
	/// true at the first visible item found. An all-visible or all-hidden list returns false.
	/// </summary>
	bool CheckItemsInGrid(int side = 1) {
		for (int i = 0; i < m_childCachedList.Count; i++) {
			switch (Type) {
			case DraggableType.ItemSelector:
				ItemSelector item = m_childCachedList[i].GetComponent<ItemSelector>();
				if (item.IsHided()) {
					for (int j = i + side; j >= 0 && j < m_childCachedList.Count; j += side) {
						item = m_childCachedList[j].GetComponent<ItemSelector>();
						if (!item.IsHided()) {
							return true;
						}
					}
				}
				break;
			case DraggableType.MercenarySelector:
				MercenarySelector merc = m_childCachedList[i].GetComponent<MercenarySelector>();
				if (merc.IsHided()) {
					for (int j = i + side; j >= 0 && j < m_childCachedList.Count; j += side) {
						merc = m_childCachedList[j].GetComponent<MercenarySelector>();
						if (!merc.IsHided()) {
							return true;
						}
					}
				}
				break;
			}

		}
		return false;
	}

	bool LookForElementHided() {
		// A left arrow looks for a hidden item followed by a visible one at a higher index, and a
		// right arrow looks for one at a lower index.
		if (Side == SideType.Left) {
			return CheckItemsInGrid(1);
		} else {
			return CheckItemsInGrid(-1);
		}
	}

	void Update ()
	{
		s_timer += Time.deltaTime * 0.5f;

		Sorted = Grid.GetComponent<UIGrid>().sorted;

		UpdateGridItemsList();

		m_enabled = LookForElementHided();
		
		if (!m_enabled) {
			UpdateColorAlpha(0f);
			return;
		}
		
		// Triangle wave over Period: with Period 1, Amplitude 0.1 and MinAlpha 0.3, a timer of
		// 0.25 gives 0.25 / 0.5 * 0.1 + 0.3 = 0.35, rising to 0.4 at 0.5, then 0.75 gives 0.4 -
		// 0.25 * 0.1 / 0.5 = 0.35.
		if (s_timer < Period * 0.5f) {
			s_alpha = s_timer / (Period * 0.5f) * Amplitude + MinAlpha;
			UpdateColorAlpha(s_alpha);
		} else if (s_timer < Period) {
			s_alpha = Amplitude + MinAlpha - (s_timer - Period * 0.5f) * Amplitude / (Period * 0.5f);
			UpdateColorAlpha(s_alpha);
		} else {
			// The wrap frame leaves alpha at its last value. It subtracts Period rather than
			// zeroing the timer so the overshoot carries into the next cycle.
			s_timer = s_timer - Period;
		}
	}
	
	void UpdateColorAlpha(float alpha) {
		Color color = m_sprite.color;
		color.a = alpha;
		m_sprite.color = color;
	}
}
