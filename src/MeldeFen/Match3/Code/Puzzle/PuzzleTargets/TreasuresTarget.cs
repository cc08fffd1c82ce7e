/*
 * Treasure target whose points are delegated to the core's TreasureController. Its count combines
 * visible treasure cells with bags of leaves found among the tokens.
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
    public class TreasuresTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.Treasures; } }

        public override Func<object> IconGO
        {
            get { return () => { return TreasureMechanicNode.Instance.SmallIdol; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            var controller = Singleton<M3Core>.Instance.TreasureController;
            return controller.GetTargetPoints();
        }

        public override int CountTargets()
        {
            var bagsAmount = this.Core.tokens.Values.OfType<BagOfLeaves>().Count();
            // A cell counts once, whatever its TreasureCell value, when that value is positive and
            // IsVisible is true.
            var treasuresAmount = this.Core.Cells.Values.Count(c => c["TreasureCell"] > 0 && c.IsVisible);
            UnityEngine.MonoBehaviour.print("bags: " + bagsAmount + " treasures: " + treasuresAmount);
            // Each BagOfLeaves adds 4 to the visible treasure cells. For example, 3 visible
            // treasure cells and 2 bags give 3 + 2 * 4 = 11.
            return treasuresAmount + bagsAmount * 4;
        }
    }
}
