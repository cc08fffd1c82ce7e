/*
 * Registers the stone token and rock debris, preloaded at 30, for pooling; the crack sound is a
 * plain asset.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class StoneMechanicNode : MechanicNode<StoneMechanicNode>
    {
        
        [PoolIt]
        public AbstractToken Token;
        [PoolIt( Preload = 30 )] public Transform RockDebris;

        public AudioClip StoneCrack;
    }
}
