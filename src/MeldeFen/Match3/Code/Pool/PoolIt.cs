/*
 * Wraps the TrashMan pooling library behind IPool, and also declares a field attribute that
 * carries a Preload count. Spawn takes an instance from TrashMan and parents it under TrashMan's
 * own transform, while Despawn hands it back. AddRecycleBin registers a bin for a prefab and
 * records it in a caller-supplied list. ClearRecycleBins later uses that same list to remove those
 * bins, so the caller owns the list.
 */
using System;
using UnityEngine;

namespace MeldeFen.Match3.Code.Pool
{
    /// <summary>
    /// Can only be applied to fields; Preload defaults to 0 when not set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PoolIt : Attribute
    {
        public int Preload { get; set; }
    }

    class Prime31Pool : IPool
    {
        private readonly System.Collections.Generic.Dictionary<string, int> _spawned = new System.Collections.Generic.Dictionary<string, int>();

        public Transform Spawn(Transform prefab)
        {
            var res = TrashMan.spawn(prefab.gameObject);
            var transform = res.transform;
            // Reparents every spawned object under the pool's own transform.
            transform.parent = TrashMan.instance.transform;
            return transform;
        }

        public void PrintAll()
        {
            foreach (var keyValue in _spawned)
            {
                // Prints one "key: count" line for each entry in _spawned.
                MonoBehaviour.print(keyValue.Key + ": " + keyValue.Value);
            }
        }

        public void Despawn(Transform transform)
        {
            TrashMan.despawn(transform.gameObject);
        }

        public void AddRecycleBin(Transform prefab, System.Collections.Generic.List<TrashManRecycleBin> recycleBins, int preload)
        {
            // A preload of zero or less falls back to preallocating 5 instances, for example
            // preload 0 gives 5 and preload 12 gives 12.
            var item = new TrashManRecycleBin { prefab = prefab.gameObject, instancesToPreallocate = (preload <= 0 ? 5 : preload) };
            TrashMan.manageRecycleBin(item);
            recycleBins.Add(item);
        }


        public void ClearRecycleBins(System.Collections.Generic.List<TrashManRecycleBin> recycleBins)
        {
            // Returns early when the TrashMan instance is missing or has already been destroyed,
            // which Unity's object truthiness check catches.
            if (!TrashMan.instance) return;
            foreach (var item in recycleBins)
            {
                TrashMan.removeRecycleBin(item, true);
            }
        }

        public Transform Transform
        {
            get { return TrashMan.instance.transform; }
        }
    }
}
