/*
 * Builds the achievements list. PopulatePanel creates one board per success in the manager's
 * shared list, picks the meta or normal prefab and the matching initialiser, and registers each
 * board with the panel's grid manager. Update maps the back button to a press on the close button.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuccesManagerUI : MonoBehaviour
{
    public GameObject SuccesBoard;
    public GameObject MetaSuccesBoard;
    public UIButton CloseButton;
    private GameObject m_panelContainer;
    private UIGrid m_grid;

    public void PopulatePanel(UIPanel succesPanel)
    {
        // The path is relative to the given panel. If the child is missing, Find returns null and
        // the .gameObject access throws before any board is built.
        m_panelContainer = succesPanel.transform.Find("chgt/PanelDiary").gameObject;

        var succesGrid = succesPanel.GetComponentInChildren<SuccesGridManager>();
		m_grid = m_panelContainer.GetComponentInChildren<UIGrid>();

        // A new list replaces the old one, so a repeated call drops its references to earlier
        // boards. Those GameObjects are not destroyed here.
        succesGrid.Containers = new List<SuccessUIContainer>();

		// Sort uses Success.CompareTo, which compares IDs in reverse, so boards are created in
		// descending ID order: AP001 comes before AD012.
		SuccesManager.Instance.Successes.Sort();

		foreach (var succes in SuccesManager.Instance.Successes)
        {
			GameObject board;
			if (succes.IsMetaSucces())
			{
				board = Instantiate(MetaSuccesBoard) as GameObject;
			}
			else
			{
				board = Instantiate(SuccesBoard) as GameObject;
			}
            // Boards go under the UIGrid found inside PanelDiary, which is looked up separately
            // from the SuccesGridManager.
            board.SetParentNGUI(m_grid.gameObject);
            board.transform.localPosition = Vector3.zero;

            var boardComp = board.GetComponentInChildren<SuccessUIContainer>();
            boardComp.SuccesComponent = succes;

			if(succes.IsMetaSucces())
			{
				boardComp.InitialiseAsMetaSucces();
			}
			else
			{
				boardComp.Initialise();
			}
            succesGrid.Containers.Add(boardComp);
        }
    }

    void Update()
    {
        if (BackButtonHelper.IsBackDown(false))
        {
            CloseButton.OnPress(true);
        }
    }
}
