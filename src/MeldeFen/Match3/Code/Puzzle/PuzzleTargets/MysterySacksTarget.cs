/*
 * Mystery sack target whose board points come from MysterySackToken instances in the core's token
 * map. The remaining count is read from the core's recorded targets for the MysterySacks type.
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
    public class MysterySacksTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.MysterySacks; } }

        public override Func<object> IconGO
        {
            get { return () => { return MysterySackMechanicNode.Instance.Token; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            // Sacks whose IsMoving is true are skipped, so a sack in motion gives no point until
            // IsMoving turns false.
            return Singleton<M3Core>.Instance.tokens.Values.OfType<MysterySackToken>().Where(token => !token.IsMoving).Select(t => t.Point);
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }
    }
}
