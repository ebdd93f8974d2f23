using System;
using UnityEngine;

/// <summary>
/// Marks an object that the PoolManager hands out: Despawn puts it back in its pool (inactive) for the next Spawn.
/// </summary>
public class PoolObject : MonoBehaviour
{
    public event EventHandler Despawned;

    [NonSerialized]
    public GameObject Prefab;

    public void Despawn()
    {
        if (Despawned != null)
            Despawned(this, EventArgs.Empty);
        PoolManager.Despawn(this);
    }
}
