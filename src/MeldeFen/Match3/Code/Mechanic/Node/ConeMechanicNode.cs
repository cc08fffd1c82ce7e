/*
 * Holds the pooled cone token, wood debris with Preload 70 and a crack sound; there is no logic.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class ConeMechanicNode : MechanicNode<ConeMechanicNode> 
	{
		[PoolIt]
		public AbstractToken Token;

		[PoolIt(Preload = 70)]
		public Transform WoodDebris;

		public AudioClip CrackSound;
	}
}
