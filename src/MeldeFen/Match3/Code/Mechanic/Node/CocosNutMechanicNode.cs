/*
 * Holds the pooled nut token, its nut variants with Preload 15, a single nut piece and a crack
 * sound.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class CocosNutMechanicNode : MechanicNode<CocosNutMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;
        
        [PoolIt(Preload = 15)]
        public Transform[] Nuts;
        
        [PoolIt]
        public Transform Nut;
        
        public AudioClip NutCrackSound;
    }
}
