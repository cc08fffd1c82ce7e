/*
 * Supplies one pooled ice cube token prefab and has no logic.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class IceCubeMechanicNode : MechanicNode<IceCubeMechanicNode>
	{
		[PoolIt]
		public AbstractToken Token;
	}
}
