/*
 * Registers the sculpture token prefab for pooling through the inherited PoolIt scan.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class SculptureMechanicNode : MechanicNode<SculptureMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;
    }
}
