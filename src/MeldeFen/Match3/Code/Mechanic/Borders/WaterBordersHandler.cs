/*
 * Border handler for water: a cell whose ArrowCell value is above 0 draws WaterMechanicNode
 * borders toward points that have no cell or a cell whose ArrowCell value is 0 or less.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Borders
{
    public class WaterBordersHandler : AbstractBordersHandler
    {
        private readonly CellController _cell;

        private static readonly Transform[][] ArraysImpl =
        {
            AbstractMechanicNode<WaterMechanicNode>.Instance.WaterBorders,
            AbstractMechanicNode<WaterMechanicNode>.Instance.WaterOutCorners,
            AbstractMechanicNode<WaterMechanicNode>.Instance.WaterRightInCorners
        };

        public WaterBordersHandler(CellController c)
            : base(c.transform)
        {
           _cell = c;
        }

        protected override bool CanHaveBorders
        {
            get { return _cell["ArrowCell"] > 0; }
        }

        protected override RectPoint Point
        {
            get { return _cell.Point; }
        }

        protected override Transform[][] Arrays
        {
            get { return ArraysImpl; }
        }

        protected override bool HasBorderWith(RectPoint point)
        {
            CellController c;
            Core.Cells.TryGetValue(point, out c);
            // A missing cell and a cell without an ArrowCell mechanic both count as borders, since
            // the indexer reads 0 for the latter.
            return c == null || !(c["ArrowCell"] > 0);
        }
    }
}
