using UnityEngine;
using System.Collections;

public class TutorialHand : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        // Clears any line left on the UI when the hand starts.
        UI.Instance.ResetLine();
	}
	
	// Update is called once per frame
	void Update () {
	    if(!m_drawLine)
            return;
	}

    private bool m_drawLine = false;
    private void ActivateLineDrawing()
    {
        StartCoroutine(WaitToDraw());
    }

    /// <summary>
    /// Line drawing is enabled only 0.1 seconds after activation.
    /// </summary>
    IEnumerator WaitToDraw()
    {
        yield return new WaitForSeconds(0.1f);
        m_drawLine = true;

    }
}
