/*
 * Registers the mystery sack token prefab for pooling through the inherited PoolIt scan.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class MysterySackMechanicNode : MechanicNode<MysterySackMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;
        
    }
}
