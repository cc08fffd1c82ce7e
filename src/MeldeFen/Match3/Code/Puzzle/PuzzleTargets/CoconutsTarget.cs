/*
 * Reports the coconut objective by treating each CocosNutToken in the core's token table as one
 * target. Points come from Singleton<M3Core>.Instance and the count from Core, both without any
 * further filter.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Mechanic.Token;
using PathologicalGames;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using System.Linq;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class CoconutsTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Coconuts; }
        }

        /// <summary>
        /// The lambda defers the CocosNutMechanicNode.Instance lookup until the icon is asked for.
        /// </summary>
        public override System.Func<object> IconGO
        {
            get { return () => CocosNutMechanicNode.Instance.Token.gameObject; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return
                from t in Singleton<M3Core>.Instance.tokens.Values.OfType<CocosNutToken>()
                select t.Point;
        }

        public override int CountTargets()
        {
            return (
                    from cokosNut in Core.tokens.Values.OfType<CocosNutToken>()
                    select cokosNut
                ).Count();
        }
    }
}
