/*
 * Reports the colour-match objective as the number of ColorMatchToken instances in Core's token
 * table, with no filter on their state; an empty board gives 0.
 */
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class ColorMatchTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.ColorMatch; }
        }

        /// <summary>
        /// The icon delegate returns ColorMatchMechanicNode's Token member directly, not its
        /// gameObject.
        /// </summary>
        public override System.Func<object> IconGO
        {
            get
            {
                return () => ColorMatchMechanicNode.Instance.Token;
            }
        }

        public override int CountTargets()
        {
            return (
                    from token in Core.tokens.Values.OfType<ColorMatchToken>()
                    select token
                ).Count();
        }
    }
}
