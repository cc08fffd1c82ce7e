/*
 * Tile target driven by each cell's "TileCell" value instead of by tokens. Any cell whose value is
 * above zero is a target point, and the count is the sum of the values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class TilesTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.Tiles; } }

        public override Func<object> IconGO
        {
            get { return () => { return TileMechanicNode.Instance.Tile.gameObject; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return Singleton<M3Core>.Instance.Cells.Values.Where(cell => cell["TileCell"] > 0).Select(cell => cell.Point);
        }

        public override int CountTargets()
        {
            // A cell at 2 and a cell at 1 give a count of 3, even though GetTargetPoints yields
            // only two points.
            return this.Core.Cells.Values.Sum(cell => cell["TileCell"]);
        }
    }
}
