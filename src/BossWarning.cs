/*
 * Shows a boss warning banner. StartDisplay tints the child widgets to the enemy colour, keeps
 * each widget's own alpha, activates the children and plays the warning sound. Update then blinks
 * them until StopDisplay hides them.
 */
using UnityEngine;

// The "warning" banner of a boss fight: shown blinking in the enemy's colour until StopDisplay.
public class BossWarning : MonoBehaviour
{
	public float BlinkPeriod = 0.5f;

	bool m_displayed;
	float m_timer;

	public void StartDisplay(Color color)
	{
		// This includes inactive widgets, because the children are only activated just after.
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
			widget.color = new Color(color.r, color.g, color.b, widget.color.a);
		foreach (Transform child in transform)
			child.gameObject.SetActive(true);
		m_displayed = true;
		m_timer = 0f;
		AudioController.Play("Gui_Boss_Warning");
	}

	public void StopDisplay()
	{
		m_displayed = false;
		foreach (Transform child in transform)
			child.gameObject.SetActive(false);
	}

	void Update()
	{
		if (!m_displayed)
			return;
		m_timer += Time.deltaTime;
		// Alpha falls from 1 to 0 and rises back over two periods. With BlinkPeriod 0.5, alpha is
		// 1 at 0 s, |0.5-1| = 0.5 at 0.25 s, 0 at 0.5 s and 1 again at 1 s.
		float alpha = Mathf.Abs(m_timer / BlinkPeriod % 2f - 1f);
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
			widget.alpha = alpha;
	}
}
