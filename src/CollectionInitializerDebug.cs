/*
 * On Awake, initialises the linked collection UI manager with null.
 */
using UnityEngine;

public class CollectionInitializerDebug : MonoBehaviour
{

    public CollectionManagerUI manager;

    public void Awake()
    {
        manager.Initialise(null);
    }
}
