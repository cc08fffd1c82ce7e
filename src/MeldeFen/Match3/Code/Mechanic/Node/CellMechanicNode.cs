/*
 * Holds the board's shared prefabs for cells, borders, corners, simple and empty tokens, pop and
 * bonus effects, lock and mark overlays and boosters, plus sound clips. Most fields are tagged
 * PoolIt, some with a Preload count; Circle and the clips are not. GetBoosterByKey is the only
 * logic.
 */
using System;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class CellMechanicNode : MechanicNode<CellMechanicNode>
	{
        [PoolIt]
		public Transform[] CellBorders;
		
		[PoolIt]
		public Transform[] CellRightInCorners;
		
		[PoolIt]
		public Transform[] CellOutCorners;

        [PoolIt(Preload = 100)]
        public Transform Cell;
        
        [PoolIt(Preload = 100)]
        public AbstractToken SimpleToken;
        
        [PoolIt(Preload = 100)]
        public Transform TokenPop;
		
		[PoolIt(Preload = 10)]
		public Transform BonusFx;
		
		[PoolIt]
		public Transform Text;
        
        [PoolIt(Preload = 30)]
        public AbstractToken EmptyToken;
        
        [PoolIt]
        public Transform ProductiveMark;
        
        [PoolIt]
        public Transform MovingLock;
        
        [PoolIt]
        public Transform ColorFixedMark;
        
        [PoolIt]
        public Transform BombLock;
		
        public Transform Circle;

        [PoolIt]
        public Transform[] Boosters;
        
        public AudioClip TokenFall;
        
        public AudioClip SavedBlackieSound;
        
		public AudioClip Explosion;
        
		public AudioClip TokenPopSound;
		
		public AudioClip StartBoosterAppear;

        /// <summary>
        /// Keys compare case-sensitively: "Bombs" gives slot 0, "Rainbow" slot 1, "RainbowBomb"
        /// slot 2, and any other key, such as "rainbow", gives null. A null key throws, and
        /// Boosters needs at least three entries.
        /// </summary>
        public Transform GetBoosterByKey(string key)
        {
            if (key.Equals("Bombs"))
            {
                return Boosters[0];
            }
            if (key.Equals("Rainbow"))
            {
                return Boosters[1];
            }
            return key.Equals("RainbowBomb") ? Boosters[2] : null;
        }
	}
}
