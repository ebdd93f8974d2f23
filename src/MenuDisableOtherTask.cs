using System.Collections.Generic;
using UnityEngine;

// On the shop root: while the shop shows, the menus named in OtherTasks are hidden (kept by the DisabledManager, whose
// listeners show them again when the shop closes).
public class MenuDisableOtherTask : MonoBehaviour
{
    public static int PieceDrop;

    public OpenShopButton ShopButton;
    public List<string> OtherTasks = new List<string>();

    public void DisableOtherTasks()
    {
        if (DisabledManager.Instance == null)
            return;
        foreach (string taskName in OtherTasks)
        {
            GameObject task = GameObject.Find(taskName);
            if (task == null)
                continue;
            task.SetActive(false);
            if (!DisabledManager.Instance.DisabledObjects.Contains(task))
                DisabledManager.Instance.DisabledObjects.Add(task);
        }
        CreationCameraUpdater.DisableCamera = true;
    }
}
