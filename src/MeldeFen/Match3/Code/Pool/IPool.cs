/*
 * Pool that spawns and despawns Transforms by prefab, registers a prefab's recycle bin with a
 * preload count, and clears bins.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MeldeFen.Match3.Code.Pool
{
    public interface IPool
    {
        Transform Spawn(Transform prefab);
        void Despawn(Transform transform);

        void AddRecycleBin(Transform prefab,
            List<TrashManRecycleBin> recycleBins,
            int preload);

        void ClearRecycleBins(List<TrashManRecycleBin> recycleBins);
        Transform Transform { get; }
    }
}
