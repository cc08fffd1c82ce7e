/*
 * Holds pooled snow variants with Preload 20 and the pooled grass token prefab; there is no logic.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class GrassMechanicNode : MechanicNode<GrassMechanicNode>
    {
        [PoolIt(Preload = 20)]
        public Transform[] Snows;

        [PoolIt]
        public AbstractToken GrassToken;
    }
}
