/*
 * Registers the nut token, wood debris and nut visuals for pooling; the two crack sounds are plain
 * assets.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class NutMechanicNode : MechanicNode<NutMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;

        [PoolIt( Preload = 30 )] public Transform WoodDebris;

        /// <summary>
        /// The whole array is one pooled field with Preload 15, registered as a single value.
        /// </summary>
        [PoolIt( Preload = 15 )] public Transform[] Nuts;
        [PoolIt]
        public Transform Nut;

        public AudioClip NutCrackFullSound;
        public AudioClip NutCrackSound;
    }
}
