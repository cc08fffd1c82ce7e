/*
 * Mechanic node singleton that only holds a token prefab marked with PoolIt.
 */
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class BagOfLeavesMechanicNode: MechanicNode<BagOfLeavesMechanicNode>
    {        
      
        [PoolIt]
        public AbstractToken Token;
    }
}
