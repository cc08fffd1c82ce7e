/*
 * Supplies one pooled hollow mark prefab and has no logic.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class HollowCellMechanicNode : MechanicNode<HollowCellMechanicNode>
	{
		[PoolIt]
		public Transform HollowMark;
	}
}
