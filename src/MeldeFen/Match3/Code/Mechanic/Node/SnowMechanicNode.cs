/*
 * Registers the snow border, corner, debris, snow and bank visuals plus the snow token and item
 * prefab for pooling. The array fields are each passed as one value to AddRecycleBin.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class SnowMechanicNode : MechanicNode<SnowMechanicNode>
    {
        
        #region Pool
        
        [PoolIt( Preload = 50 )] public Transform[] SnowBorders;
        [PoolIt( Preload = 50 )] public Transform[] SnowRightInCorners;
        [PoolIt( Preload = 50 )] public Transform[] SnowOutCorners;
        /// <summary>
        /// DebrisSnow has the largest preload here, 70.
        /// </summary>
        [PoolIt( Preload = 70 )] public Transform DebrisSnow;
        
        /// <summary>
        /// SnowCrack has no PoolIt, so the reflection scan skips it.
        /// </summary>
        public AudioClip SnowCrack;
        
        [PoolIt(Preload = 20)]
        public Transform[] Snows;
        [PoolIt(Preload = 20)]
        public Transform[] SnowsBanks;
        
        [PoolIt]
        public AbstractToken Token;
        [PoolIt]
        public Transform ItemInSnow;
        #endregion
        
        
    }
}
