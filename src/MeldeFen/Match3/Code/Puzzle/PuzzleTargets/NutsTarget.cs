/*
 * Nut target that looks up NutToken instances in the core's token map. Each token gives one board
 * point and one counted target. The icon is the game object of the nut mechanic node's token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class NutsTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.Nuts; } }

        public override Func<object> IconGO
        {
            get { return () => { return NutMechanicNode.Instance.Token.gameObject; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<NutToken>().Select(t => t.Point);
        }

        public override int CountTargets()
        {
            return this.Core.tokens.Values.OfType<NutToken>().Count();
        }
    }
}
