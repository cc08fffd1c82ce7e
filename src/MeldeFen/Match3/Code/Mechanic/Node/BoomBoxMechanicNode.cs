/*
 * Mechanic node singleton that only exposes a token prefab marked with PoolIt.
 */
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class BoomBoxMechanicNode: MechanicNode<BoomBoxMechanicNode>
    {        
      
        [PoolIt]
        public AbstractToken Token;
    }
}
