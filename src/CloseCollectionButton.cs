/*
 * Closes the collection screen and hides its scroll bar. Root.OnClose runs as a coroutine on the
 * NetworkWrapper instance, so it does not depend on this object staying active.
 */
using UnityEngine;

public class CloseCollectionButton : MonoBehaviour {

    #region PublicAttributes

    public UIDraggablePanel DragPanel;
    public CollectionRoot Root;

    #endregion

    #region PublicMethods

    public void CloseCollection()
    {
        NetworkWrapper.Instance.StartCoroutine(Root.OnClose());
        LevelCreation.Instance.OnHideFrontMenu();
        LevelCreation.Instance.HideCollection();
        DragPanel.verticalScrollBar.alpha = 0;
        DragPanel.verticalScrollBar.gameObject.SetActive(false);
    }

    #endregion
}
