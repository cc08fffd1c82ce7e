/*
 * Board token that stays fixed, takes no player interaction and is never removed by a pop.
 */
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class DogToken : AbstractToken
    {
		public DogToken() { }
		
		public override bool CanBeRemovedByThisPop
		{
			get { return false; }
		}

		public override bool IsInteractive
		{
			get { return false; }
		}

		public override bool IsFixed
		{
			get { return true; }
		}
    }
}
