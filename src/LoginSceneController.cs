/*
 * Drives the login panel. Start hides the join button, panel and name field, and StartDelay later
 * shows the panel with a fade and a scale bump. Until a player colour is chosen, Update moves a
 * pointer across SelectorGrid's children every 0.5 s. After that, it shows the controls once.
 * OnTextChanged checks the typed name and sets the error label.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class LoginSceneController : MonoBehaviour
{
	
	public GameObject NameTextField;
	public GameObject JoinButton;

	public GameObject LoginPanel;
	public UIGrid SelectorGrid;
	public GameObject Pointer;
	public UILabel LabelError;

	public UIInput LoginInput;

	public CreateNewProfilButton NewProfilButton;
	private bool m_isValid;

	private TexturesModifier m_modifier;

	private float m_changePointerTimer;

	private bool m_needActivateButton = false;

	private int m_currentIndex = 0;

	//--------------------------------------------------------------
	// Unity Behaviour
	//--------------------------------------------------------------
	void Start()
	{
		m_currentIndex = 0;

		// The panel reveal runs alongside the hiding below; its first step waits 0.75 s.
		StartCoroutine(StartDelay());

		JoinButton.SetActive(false);
		LoginPanel.SetActive(false);
		NameTextField.SetActive(false);
		m_needActivateButton = true;

		LabelError.text = string.Empty;

        ColorSelector.SelectedColorIndex = -1;
	}

	IEnumerator StartDelay()
	{
		yield return new WaitForSeconds(0.75f);

		LoginPanel.SetActive(true);

		// Scale zero keeps the active panel invisible until the bump-in about 1.75 s after Start
		// (0.75 + 0.85 + 0.15).
		LoginPanel.transform.localScale = Vector3.zero;

		yield return new WaitForSeconds(0.85f);

		if(AudioController.DoesInstanceExist())
			AudioController.Play("Gui_Menu_Opening_Gen");

		yield return new WaitForSeconds(0.15f);

		TweenAlpha.Begin(LoginPanel, 0.3f, 1.0f);
		GenericTool.TweenScaleBumpIn(LoginPanel, Vector3.one);
	}

	void Update()
	{
		bool haveColor = false;

		if(m_modifier == null)
		{	
			GameObject go = GameObject.Find("TexturesModifier");
			if(go != null)
				m_modifier = go.GetComponent<TexturesModifier>();
		}

		// With no TexturesModifier found, the colour check is skipped and the controls unlock at
		// once.
		if(m_modifier != null)
		{	
			haveColor = (ColorTool.GetColorIndex(GameTools.PlayerColor) != -1);
		}
		else
		{
			haveColor = true;
		}

		if(!haveColor)
		{	
			// The timer starts at 0, so the pointer moves on the first frame without a colour.
			m_changePointerTimer -= Time.deltaTime;
			if(m_changePointerTimer < 0)
			{
				// Wraps around the grid: with 4 children, index 3 goes back to 0.
				m_currentIndex = (m_currentIndex + 1) % SelectorGrid.transform.childCount;
				Pointer.transform.parent = SelectorGrid.transform.GetChild(m_currentIndex);
				m_changePointerTimer = 0.5f;

				Pointer.transform.localPosition = new Vector3(0, - 60, 0);
				Pointer.transform.localScale = Vector3.one;
			}
		}
		else
		{	
			// The flag set in Start lets this run once. It hides the pointer's texture and shows
			// the join controls.
			if(m_needActivateButton)
			{
				m_needActivateButton = false;

				UITexture textureTXT = Pointer.GetComponentInChildren<UITexture>();
				if(textureTXT != null)
					textureTXT.enabled = false;
				JoinButton.SetActive(true);
				LoginPanel.SetActive(true);
				NameTextField.SetActive(true);

			}
		}
	}

	private void OnTextChanged(string oldText)
	{
		// In offline mode any name is accepted and the error label is left unchanged.
		if(OfflineVersion.IsOffline)
		{
			m_isValid = true;
			return;
		}

		bool isValid = NewProfilButton.IsNameValid(LoginInput.text);

		// The highlight sound plays only when the name changes from invalid to valid.
		if(isValid && !m_isValid)
		{
			AudioController.Play("Gui_Tuto_JoinNow_Highlight");
		}

		m_isValid = isValid;

		// Length checks come before the validity check: "A" gives Login_2, a 14-character name
		// gives Login_7, and only names of 2 to 13 characters reach Login_8 or a cleared label.
		if( LoginInput.text.Length < 2 )
		{
			LabelError.text = "Login_2";
		}
		else if( LoginInput.text.Length > 13 )
		{
			LabelError.text = "Login_7";
		}
		else if( !isValid )
		{
			LabelError.text = "Login_8";
		}
		else
		{
			LabelError.text = string.Empty;
		}
	}

	private void NewProfileError(string message)
	{
		LabelError.text = message;
	}
}
