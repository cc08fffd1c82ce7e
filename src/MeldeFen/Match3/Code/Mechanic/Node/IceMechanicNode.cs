/*
 * Holds pooled ice variants, ice debris with Preload 30 and a glass hit sound; no logic.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class IceMechanicNode : MechanicNode<IceMechanicNode> {

		[PoolIt]
		public Transform[] Ices;
        
        [PoolIt(Preload = 30)]
        public Transform DebrisIce;
        
        public AudioClip GlassHit;
	}
}
