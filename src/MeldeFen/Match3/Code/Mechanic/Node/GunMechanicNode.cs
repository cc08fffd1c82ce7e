/*
 * Holds the pooled gun token, a projectile prefab with Preload 3 and a gunshot sound; no logic.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class GunMechanicNode : MechanicNode<GunMechanicNode> {
		[PoolIt]
		public AbstractToken Token;
		
		[PoolIt(Preload = 3)]
		public Transform Projectile;
		
		public AudioClip GunShot;
	}
}
