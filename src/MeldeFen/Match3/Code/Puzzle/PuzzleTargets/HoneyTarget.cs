/*
 * Honey target that counts HoneyToken and HoneyJarToken instances in the core's token map as
 * remaining targets. One combined list supplies both the board points and the count, so each token
 * of either kind counts once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class HoneyTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.Honey; } }

        public override Func<object> IconGO
        {
            get { return () => { return GooMechanicNode.Instance.Goo; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return HoneyTokens.Select(t => t.Point);
        }

        /// <summary>
        /// A new list is built on every access, honey tokens first and honey jars after. With 3
        /// honey tokens and 2 jars it holds 5 entries, so CountTargets returns 5 and
        /// GetTargetPoints yields 5 points.
        /// </summary>
        private static List<AbstractToken> HoneyTokens
        {
            get
            {
                var tokens = Singleton<M3Core>.Instance.tokens.Values;
                var list = new List<AbstractToken>();
                list.AddRange(tokens.OfType<HoneyToken>().Select(token => (AbstractToken)token));
                list.AddRange(tokens.OfType<HoneyJarToken>().Select(token => (AbstractToken)token));
                return list;
            }
        }

        public override int CountTargets()
        {
            return HoneyTokens.Count;
        }
    }
}
