/*
 * Shows a paged tutorial popup. A grey backdrop fades in, then the panel fades in and bumps up
 * from zero scale, with one step page and its indicator active at a time. Clicks advance one page
 * and the SetPage methods jump directly. The last page reveals the close button, and closing
 * records TutoSeen and destroys the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class ColorWarTutoPopup : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every instance and outlives this popup.
	/// </summary>
	public static bool TutoSeen;

    public GameObject CloseButton;
    public GameObject Grey;
    public GameObject RootPanel;
    public GameObject TimerLabels;

    public List<UISprite> StepIndicatorsList = new List<UISprite>();
    public List<GameObject> StepsList = new List<GameObject>();
    private byte m_currentIndex = 0;

    private readonly Color ActiveColor = Color.white;
    private readonly Color InactiveColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

	// Use this for initialization
	void Start ()
	{
	    StartCoroutine(OpenningCoroutine());

        // StartCoroutine runs the coroutine up to its first wait before returning, so the panel is
        // already at zero scale when the 0.3 second scale-up begins.
        RootPanel.transform.localScale = Vector3.zero;

        StepsList[m_currentIndex].SetActive(true);
        StepIndicatorsList[m_currentIndex].color = ActiveColor;
	}
    IEnumerator OpenningCoroutine()
    {
        Grey.GetComponent<UISprite>().color = new Color(1, 1, 1, 0);
        TweenAlpha.Begin(Grey, 0.2f, 1);

        yield return new WaitForSeconds(0.3f);
        TweenAlpha.Begin(RootPanel, 0.05f, 1);
        GenericTool.TweenScaleBump(RootPanel, Vector3.one, 0.2f, 1.2f, 0.94f);

        AudioController.Play("Gui_Menu_Opening_Gen");
    }

    public void OnClick()
    {
        SetNextTutorialStep();
    }

    public void Close()
    {
		TutoSeen = true;

        AudioController.Play("Gui_Menu_Closing_Gen");

        Destroy(gameObject);
    }

    public void SetPage1()
    {
        SetCurrentPage(0);
    }

    public void SetPage2()
    {
        SetCurrentPage(1);
    }

    public void SetPage3()
    {
        SetCurrentPage(2);
    }

    public void SetPage4()
    {
        SetCurrentPage(3);
    }

    private void SetNextTutorialStep()
    {
        // On the last page the next index equals StepsList.Count and is ignored, so further clicks
        // do nothing.
        SetCurrentPage((byte)(m_currentIndex + 1));
    }

    private void SetCurrentPage(byte index)
    {
        if (index >= StepsList.Count)
            return;

        StepsList[m_currentIndex].SetActive(false);
        StepIndicatorsList[m_currentIndex].color = InactiveColor;

        m_currentIndex = index;

        StepsList[m_currentIndex].SetActive(true);
        StepIndicatorsList[m_currentIndex].color = ActiveColor;

        if (m_currentIndex == StepsList.Count - 1)
        {
            CloseButton.SetActive(true);
        }

        // Timer labels stay hidden on the first page only.
        TimerLabels.SetActive(m_currentIndex > 0);

        AudioController.Play("Gui_TechTree_Slot_Focus");
    }
}
