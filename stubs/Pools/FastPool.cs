// Stand-in for the FastPool plugin (FastPoolManager, FastPool): working pools keyed by id or prefab; FastInstantiate reuses a pooled copy or clones the prefab, FastDestroy deactivates and returns it. The host registers prefabs with FastPoolManager.Register(id, prefab).
using System.Collections.Generic;
using UnityEngine;

public class FastPool
{
    public readonly int Id;
    public GameObject Prefab;
    readonly List<GameObject> cache = new List<GameObject>();

    public FastPool(int id, GameObject prefab)
    {
        Id = id;
        Prefab = prefab;
    }

    public GameObject FastInstantiate()
    {
        if (Prefab == null) return Missing();
        return Take(Prefab.transform.position, Prefab.transform.rotation, null, false);
    }

    public GameObject FastInstantiate(Transform parent)
    {
        if (Prefab == null) return Missing();
        return Take(Prefab.transform.position, Prefab.transform.rotation, parent, false);
    }

    public GameObject FastInstantiate(Vector3 position)
    {
        if (Prefab == null) return Missing();
        return Take(position, Prefab.transform.rotation, null, true);
    }

    public GameObject FastInstantiate(Vector3 position, Quaternion rotation, Transform parent = null)
    {
        if (Prefab == null) return Missing();
        return Take(position, rotation, parent, true);
    }

    public void FastDestroy(GameObject sceneObject)
    {
        if (sceneObject == null) return;
        sceneObject.SetActive(false);
        if (!cache.Contains(sceneObject))
            cache.Add(sceneObject);
    }

    internal void DestroyCached()
    {
        foreach (var go in cache)
            if (go != null) Object.Destroy(go);
        cache.Clear();
    }

    GameObject Take(Vector3 position, Quaternion rotation, Transform parent, bool worldPosition)
    {
        GameObject go = null;
        while (cache.Count > 0 && go == null)
        {
            go = cache[cache.Count - 1];
            cache.RemoveAt(cache.Count - 1);
        }
        if (go == null)
        {
            go = (GameObject)Object.Instantiate(Prefab, position, rotation);
            if (parent != null) go.transform.SetParent(parent, worldPosition);
            go.SetActive(true);
            return go;
        }
        if (parent != null) go.transform.SetParent(parent, false);
        if (worldPosition || parent == null)
        {
            go.transform.position = position;
            go.transform.rotation = rotation;
        }
        else
        {
            go.transform.localPosition = Prefab.transform.localPosition;
            go.transform.localRotation = Prefab.transform.localRotation;
        }
        go.SetActive(true);
        return go;
    }

    GameObject Missing()
    {
        if (!FastPoolManager.warned.Contains(Id))
        {
            FastPoolManager.warned.Add(Id);
            Debug.LogWarning("FastPool " + Id + " has no prefab registered; nothing spawned.");
        }
        return null;
    }
}

public static class FastPoolManager
{
    static readonly Dictionary<int, GameObject> registered = new Dictionary<int, GameObject>();
    static readonly Dictionary<int, FastPool> pools = new Dictionary<int, FastPool>();
    static readonly Dictionary<GameObject, FastPool> prefabPools = new Dictionary<GameObject, FastPool>();
    internal static readonly HashSet<int> warned = new HashSet<int>();

    static FastPoolManager()
    {
        // An engine reset destroys every object and clears Resources; the pools and registrations go with them.
        EngineLoop.onReset += Clear;
    }

    // Host hook: the prefab that pool `id` clones (what the scene's pool manager held in the editor).
    public static void Register(int id, GameObject prefab)
    {
        registered[id] = prefab;
        FastPool pool;
        if (pools.TryGetValue(id, out pool)) pool.Prefab = prefab;
    }

    public static FastPool GetPool(int id, GameObject prefab = null, bool createIfNotExists = true)
    {
        FastPool pool;
        if (!pools.TryGetValue(id, out pool))
        {
            GameObject reg;
            if (prefab == null && registered.TryGetValue(id, out reg)) prefab = reg;
            pool = new FastPool(id, prefab);
            pools[id] = pool;
        }
        else if (pool.Prefab == null && prefab != null)
        {
            pool.Prefab = prefab;
        }
        return pool;
    }

    // Pool keyed by the prefab itself.
    public static FastPool GetPool(GameObject prefab, bool createIfNotExists = true)
    {
        FastPool pool;
        if (!prefabPools.TryGetValue(prefab, out pool))
        {
            pool = new FastPool(-1, prefab);
            prefabPools[prefab] = pool;
        }
        return pool;
    }

    // Destroys the pooled (inactive) copies and forgets the pool; a later GetPool makes a fresh one.
    public static void DestroyPool(FastPool pool)
    {
        if (pool == null) return;
        pool.DestroyCached();
        FastPool known;
        if (pools.TryGetValue(pool.Id, out known) && known == pool) pools.Remove(pool.Id);
        if (pool.Prefab != null && prefabPools.TryGetValue(pool.Prefab, out known) && known == pool) prefabPools.Remove(pool.Prefab);
    }

    // For tests: drops every pool and registration.
    public static void Clear()
    {
        pools.Clear();
        prefabPools.Clear();
        registered.Clear();
        warned.Clear();
    }
}
