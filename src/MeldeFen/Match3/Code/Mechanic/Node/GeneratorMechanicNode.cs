/*
 * Supplies one pooled generator mark prefab and has no logic.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class GeneratorMechanicNode : MechanicNode<GeneratorMechanicNode>
    {
        [PoolIt]
        public Transform GeneratorMark;
    }
}
