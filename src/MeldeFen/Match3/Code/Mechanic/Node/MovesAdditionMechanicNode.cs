/*
 * Registers the moves-addition token prefab for pooling; the crack sound is a plain unpooled
 * asset.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class MovesAdditionMechanicNode : MechanicNode<MovesAdditionMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;

        public AudioClip CrackSound;
    }
}
