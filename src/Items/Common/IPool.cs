/*
 * Contract for a pool that spawns instances from a prefab and despawns them.
 */
using UnityEngine;

namespace Items.Common {
    public interface IPool {
        Transform Spawn(Transform prefab);
        void Despawn(Transform transform);
    }
}
