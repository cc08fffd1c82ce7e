/*
 * Reports the butterfly objective: every ButterflyToken on the board is one target, with no
 * further filter, so the count equals the number of points returned.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class ButterflyTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Butterfly; }
        }

        /// <summary>
        /// The icon delegate returns ButterflyMechanicNode's Ballons member itself rather than a
        /// gameObject, and resolves the singleton only when invoked.
        /// </summary>
        public override System.Func<object> IconGO
        {
            get
            {
                return () => ButterflyMechanicNode.Instance.Ballons;
            }
        }

        /// <summary>
        /// Deferred query, re-evaluated on each enumeration.
        /// </summary>
        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return
                from t in Singleton<M3Core>.Instance.tokens.Values.OfType<ButterflyToken>()
                select t.Point;
        }

        public override int CountTargets()
        {
            return (
                    from token in Core.tokens.Values.OfType<ButterflyToken>()
                    select token
                ).Count();
        }
    }
}
