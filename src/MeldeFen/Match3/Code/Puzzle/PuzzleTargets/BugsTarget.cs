/*
 * Reports the bug objective from BugsJarToken instances on the board. Points and count differ in
 * kind: each jar contributes one point, but the count adds up the jars' IntValue.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class BugsTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Bugs; }
        }

        public override System.Func<object> IconGO
        {
            get { return () => BugsMechanicNode.Instance.Bug.gameObject; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return
                from t in Singleton<M3Core>.Instance.tokens.Values.OfType<BugsJarToken>()
                select t.Point;
        }

        /// <summary>
        /// Summing rather than counting means jars holding 3 and 2 give 5 targets while only two
        /// points are returned; with no jars, Sum yields 0.
        /// </summary>
        public override int CountTargets()
        {
            return (
                    from jar in Core.tokens.Values.OfType<BugsJarToken>()
                    select jar.IntValue
                ).Sum();
        }
    }
}
