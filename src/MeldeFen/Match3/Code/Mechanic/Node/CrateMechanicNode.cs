/*
 * Holds the pooled crate variants and wood debris, with Preload 20 and 70, plus a wood impact
 * sound; no logic.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class CrateMechanicNode : MechanicNode<CrateMechanicNode>
	{
		[PoolIt(Preload = 20)]
		public Transform[] Crates;

		[PoolIt(Preload = 70)]
		public Transform WoodDebris;

		public AudioClip WoodImpact;
	}
}
