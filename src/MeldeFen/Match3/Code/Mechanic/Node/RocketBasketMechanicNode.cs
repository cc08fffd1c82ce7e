/*
 * Registers the rocket basket token prefab for pooling through the inherited PoolIt scan.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

using Gamelogic.Extensions.Algorithms;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class RocketBasketMechanicNode : MechanicNode<RocketBasketMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;
    }
}
