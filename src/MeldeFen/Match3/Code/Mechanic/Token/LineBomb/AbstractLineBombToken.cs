/*
 * Base for bombs that strike along fixed directions. It adds rock debris on top of the base pop,
 * and CanRotate compares direction sets.
 */
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public abstract class AbstractLineBombToken : AbstractLineBonus
    {
        protected abstract IEnumerable<RectPoint> LineBombDirections { get; }
        
        public abstract string InvertedTokenName { get; }

        public override bool IsBomb {
            get { return true; } 
        }

		protected override void OnPop() {
			base.OnPop();
			ShowDebrisTween( StoneMechanicNode.Instance.RockDebris );
		}

		public bool CanRotate(AbstractLineBombToken nextBomb)
        {
            // Needs the other bomb to have an inverted name and at least one shared direction.
            // Horizontal with vertical shares none; cross with horizontal shares East and West.
            return !string.IsNullOrEmpty(nextBomb.InvertedTokenName) && LineBombDirections.Intersect(nextBomb.LineBombDirections).Any();
        }
    }
}
