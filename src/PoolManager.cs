/*
 * Keeps one stack of idle copies per prefab in a static dictionary. Spawn pops a living copy, or
 * instantiates a new one and tags it with its prefab. Despawn hides a copy, detaches it and pushes
 * it back onto its prefab's stack. Pools exist only after a first Spawn of that prefab, and
 * destroying the registered manager forgets all of them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns copies of prefabs and reuses the ones given back (PoolObject.Despawn) instead of creating new ones.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static PoolManager Instance;

    private static readonly Dictionary<GameObject, Stack<PoolObject>> s_pools = new Dictionary<GameObject, Stack<PoolObject>>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
            // Only the dictionary is emptied here; pooled objects are not destroyed, unlike in
            // Clear.
            s_pools.Clear();
        }
    }

    public static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation)
    {
        return Spawn(Resources.Load(prefabName) as GameObject, position, rotation);
    }

    public static GameObject Spawn(GameObject prefab)
    {
        // The prefab's own position and rotation are used for the copy.
        return Spawn(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        Stack<PoolObject> pool;
        if (!s_pools.TryGetValue(prefab, out pool))
        {
            pool = new Stack<PoolObject>();
            s_pools[prefab] = pool;
        }

        while (pool.Count > 0)
        {
            PoolObject pooled = pool.Pop();
            // Copies destroyed while pooled compare equal to null and are dropped from the stack.
            if (pooled == null)
                continue;

            pooled.transform.position = position;
            pooled.transform.rotation = rotation;
            pooled.gameObject.SetActive(true);
            return pooled.gameObject;
        }

        GameObject instance = (GameObject)Object.Instantiate(prefab, position, rotation);
        PoolObject poolObject = instance.GetComponent<PoolObject>();
        if (poolObject == null)
            poolObject = instance.AddComponent<PoolObject>();
        // The prefab is recorded so that Despawn can find the right stack.
        poolObject.Prefab = prefab;
        return instance;
    }

    internal static void Despawn(PoolObject poolObject)
    {
        poolObject.gameObject.SetActive(false);
        // Detaching keeps the idle copy out of its former parent's hierarchy.
        poolObject.transform.parent = null;

        Stack<PoolObject> pool;
        // A copy whose prefab has no stack, for example after Clear, is destroyed instead of
        // pooled.
        if (poolObject.Prefab != null && s_pools.TryGetValue(poolObject.Prefab, out pool))
            pool.Push(poolObject);
        else
            Object.Destroy(poolObject.gameObject);
    }

    /// <summary>
    /// Destroys the objects waiting in the pools.
    /// </summary>
    public void Clear()
    {
        foreach (Stack<PoolObject> pool in s_pools.Values)
            foreach (PoolObject pooled in pool)
                if (pooled != null)
                    Object.Destroy(pooled.gameObject);
        // Stacks are removed too, so later Despawns destroy their objects until Spawn creates the
        // stacks again.
        s_pools.Clear();
    }
}
