/*
 * Holds the pooled duplicator token prefab and its sound; there is no logic.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class DuplicatorMechanicNode : MechanicNode<DuplicatorMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;
        
        public AudioClip DuplicatorSound;
    }
}
