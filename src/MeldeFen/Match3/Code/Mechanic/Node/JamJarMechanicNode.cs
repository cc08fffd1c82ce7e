/*
 * Supplies one pooled jam jar token prefab and has no logic.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class JamJarMechanicNode : MechanicNode<JamJarMechanicNode>
	{
		[PoolIt]
		public AbstractToken Token;

	}
}
