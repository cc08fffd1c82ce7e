// Stand-in for Path-o-logical Games PoolManager (PathologicalGames): a SpawnPool instantiates prefabs
// (UnityEngine.Object.Instantiate) and reuses the instances it deactivated on Despawn. A pool registers
// itself under its poolName when it wakes; asking PoolManager.Pools for a missing name makes that pool.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        internal void Add(SpawnPool pool) => _pools[pool.poolName] = pool;

        public SpawnPool this[string key]
        {
            get
            {
                if (_pools.TryGetValue(key, out var pool) && pool != null) return pool;
                var go = new GameObject(key);
                go.SetActive(false);
                pool = go.AddComponent<SpawnPool>();
                pool.poolName = key;
                go.SetActive(true);
                _pools[key] = pool;
                return pool;
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly Dictionary<Transform, List<Transform>> _free = new Dictionary<Transform, List<Transform>>();
        readonly Dictionary<Transform, Transform> _prefabOf = new Dictionary<Transform, Transform>();
        readonly Dictionary<string, Transform> _prefabsByName = new Dictionary<string, Transform>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("Pool", "");
            PoolManager.Pools.Add(this);
        }

        public Transform Spawn(Transform prefab)
        {
            _prefabsByName[prefab.name] = prefab;
            if (!_free.TryGetValue(prefab, out var free)) _free[prefab] = free = new List<Transform>();
            free.RemoveAll(t => t == null);
            Transform inst;
            if (free.Count > 0)
            {
                inst = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
            }
            else
            {
                inst = Instantiate(prefab, transform);
                _prefabOf[inst] = prefab;
            }
            inst.gameObject.SetActive(true);
            return inst;
        }

        /// <summary>Spawns a prefab this pool has spawned before, or else the one Resources.Load finds by that name.</summary>
        public Transform Spawn(string prefabName)
        {
            if (!_prefabsByName.TryGetValue(prefabName, out var prefab) || prefab == null)
                prefab = Resources.Load<GameObject>(prefabName).transform;
            return Spawn(prefab);
        }

        /// <summary>Deactivates the instance where it is, ready for reuse; one the pool did not spawn is destroyed.</summary>
        public void Despawn(Transform instance)
        {
            if (!_prefabOf.TryGetValue(instance, out var prefab)) { Destroy(instance.gameObject); return; }
            instance.gameObject.SetActive(false);
            if (!_free[prefab].Contains(instance)) _free[prefab].Add(instance);
        }
    }
}
