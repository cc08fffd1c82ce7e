/*
 * Ice cube target that scans the core's token map for IceCubeToken instances. The scan gives one
 * board point and one counted target for each token found.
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
    public class IceCubeTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.IceCubes; } }

        public override Func<object> IconGO
        {
            // A factory is returned, so the icon is looked up only when the delegate is invoked,
            // not when the target is created.
            get { return () => { return IceCubeMechanicNode.Instance.Token.gameObject; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<IceCubeToken>().Select(t => t.Point);
        }

        public override int CountTargets()
        {
            return this.Core.tokens.Values.OfType<IceCubeToken>().Count();
        }
    }
}
