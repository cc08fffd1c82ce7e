/*
 * Smart rocket pack target whose board points come from SmartRocketPackToken instances that are
 * not moving. The remaining count is read from the core's recorded targets for the SmartRockets
 * type, not from the tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Mechanic.Token.ColoredRockets;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class SmartRocketsTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.SmartRockets; } }

        public override Func<object> IconGO
        {
            get { return () => { return SmartRocketPackMechanicNode.Instance.Token; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            // Packs whose IsMoving is true are left out, so a pack in motion gives no point.
            return Singleton<M3Core>.Instance.tokens.Values.OfType<SmartRocketPackToken>().Where(token => !token.IsMoving).Select(t => t.Point);
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }
    }
}
