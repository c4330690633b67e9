// Stand-in for PathologicalGames (PoolManager/SpawnPool): src only imports the namespace; named pools that spawn through the FastPool stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool
    {
        readonly Dictionary<Transform, FastPool> pools = new Dictionary<Transform, FastPool>();
        readonly Dictionary<Transform, FastPool> spawned = new Dictionary<Transform, FastPool>();

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            FastPool pool;
            if (!pools.TryGetValue(prefab, out pool)) pools[prefab] = pool = new FastPool(-1, prefab.gameObject);
            Transform t = pool.FastInstantiate(pos, rot).transform;
            spawned[t] = pool;
            return t;
        }

        public void Despawn(Transform instance)
        {
            FastPool pool;
            if (spawned.TryGetValue(instance, out pool)) { spawned.Remove(instance); pool.FastDestroy(instance.gameObject); }
        }
    }

    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }
}
