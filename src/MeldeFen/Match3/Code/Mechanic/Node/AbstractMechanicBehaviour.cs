/*
 * Base MonoBehaviour for mechanic nodes that registers their prefabs with the shared M3Core pool
 * and records each recycle bin in its own list. ClearRecycleBins then hands only this node's bins
 * back to the pool. AddRecycleBin accepts a Transform, any MonoBehaviour (through its transform)
 * or a collection of Transforms.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class AbstractMechanicBehaviour: MonoBehaviour
    {
        private readonly List<TrashManRecycleBin> _recycleBins = new List<TrashManRecycleBin>();
        
        protected void AddRecycleBin(object obj, int preload = 0)
        {
            var tr = obj as Transform;
            if (tr == null)
            {
                var mb = obj as MonoBehaviour;
                if (mb != null)
                    tr = mb.transform;
            }
            
            // Anything that is not a Transform or MonoBehaviour is cast to a collection of
            // Transforms, and each element gets its own bin with the same preload.
            if (tr != null)
                AddTransformRecycleBin(tr, preload);
            else
                AddArrayRecycleBin((IEnumerable<Transform>) obj, preload);
        }

        private void AddTransformRecycleBin(Transform prefab, int preload)
        {
            M3Core.Instance.Pool.AddRecycleBin(prefab, _recycleBins, preload);
        }

        private void AddArrayRecycleBin(IEnumerable<Transform> prefabs, int preload)
        {
            foreach (var prefab in prefabs)
            {
                AddTransformRecycleBin(prefab, preload);
            }
        }

        public void ClearRecycleBins()
        {
            M3Core.Instance.Pool.ClearRecycleBins(_recycleBins);
        }
    }
}
