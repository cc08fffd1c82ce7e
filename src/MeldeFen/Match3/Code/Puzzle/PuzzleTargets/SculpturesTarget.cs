/*
 * Sculpture target that looks up SculptureToken instances in the core's token map. It yields one
 * board point per token and counts one remaining target per token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class SculpturesTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.Sculptures; } }

        public override Func<object> IconGO
        {
            get { return () => { return SculptureMechanicNode.Instance.Token.gameObject; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<SculptureToken>().Select(t => t.Point);
        }

        public override int CountTargets()
        {
            return this.Core.tokens.Values.OfType<SculptureToken>().Count();
        }
    }
}
