/*
 * Supplies one pooled tk2dSprite box prefab and has no logic.
 */
using MeldeFen.Match3.Code.Pool;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class ColoredBoxMechanicNode : MechanicNode<ColoredBoxMechanicNode>
	{
		[PoolIt]
		public tk2dSprite Box;
	}
}
