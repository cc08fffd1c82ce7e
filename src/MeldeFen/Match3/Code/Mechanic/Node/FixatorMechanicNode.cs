/*
 * Holds pooled fixator variants, chain debris with Preload 40 and a chain hit sound; no logic.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class FixatorMechanicNode : MechanicNode<FixatorMechanicNode> {
		[PoolIt]
		public Transform[] Fixators;

		[PoolIt(Preload = 40)]
		public Transform ChainDebris;

		public AudioClip ChainHit;
	}
}
