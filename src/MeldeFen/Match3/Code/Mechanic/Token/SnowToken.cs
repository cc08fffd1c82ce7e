/*
 * A snow token whose whole behaviour comes from AbstractSnowToken.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class SnowToken : AbstractSnowToken
	{


	}
}
