/*
 * Locates cells that feed the collect objective for the colour held in tokenColor: SimpleTokens of
 * that colour and DuplicatorTokens whose DuplicatorColor matches. The count is not derived from
 * those points but taken from GetFromCoreTargets for this Type.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using PathologicalGames;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class CollectTokensTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.CollectTokens; }
        }

        public override System.Func<object> IconGO
        {
            get
            {
                return () => CellMechanicNode.Instance.SimpleToken;
            }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            var tokens = from t in Singleton<M3Core>.Instance.tokens.Values.OfType<SimpleToken>()
                where t.Color == tokenColor
                select t.Point;

            var dublicators = from t in Singleton<M3Core>.Instance.tokens.Values.OfType<DuplicatorToken>()
                where t.DuplicatorColor == tokenColor
                select t.Point;

            // Union drops repeated points and yields the duplicator points first, then any new
            // simple-token points; both queries stay deferred until enumerated.
            var result = dublicators.Union(tokens);

            return result;
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }
    }

}
