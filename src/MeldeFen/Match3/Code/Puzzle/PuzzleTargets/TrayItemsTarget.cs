/*
 * Tray target in which each TrayToken can span several cells. Points are flattened from every
 * tray's AllPoints, and the count sums each tray's IntValue, so two trays with values 3 and 2
 * report 5.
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
    public class TrayItemsTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.TrayItems; } }

        public override Func<object> IconGO
        {
            get { return () => { return TrayMechanicNode.Instance.TrayBug.gameObject; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<TrayToken>().SelectMany(t => t.AllPoints);
        }

        public override int CountTargets()
        {
            return this.Core.tokens.Values.OfType<TrayToken>().Sum(jar => jar.IntValue);
        }
    }
}
