/*
 * Token with no behaviour beyond what AbstractToken provides.
 */
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class EmptyToken : AbstractToken
	{
		public EmptyToken() { }
	}
}
