/*
 * Border handler for cells: a visible cell draws borders from CellMechanicNode's prefab arrays
 * toward any point that has no cell or an invisible cell, so the board edge is bordered too.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Borders
{
    public class CellBordersHandler : AbstractBordersHandler
    {
        private readonly CellController _cell;

        /// <summary>
        /// Built once, when the class is first used, so CellMechanicNode's instance must exist by
        /// then; the arrays are captured at that moment.
        /// </summary>
        private static readonly Transform[][] ArraysImpl =
        {
            AbstractMechanicNode<CellMechanicNode>.Instance.CellBorders,
            AbstractMechanicNode<CellMechanicNode>.Instance.CellOutCorners,
            AbstractMechanicNode<CellMechanicNode>.Instance.CellRightInCorners
        };

        public CellBordersHandler(CellController cell)
            : base(cell.transform)
        {
            _cell = cell;
        }

        protected override bool CanHaveBorders
        {
            get { return _cell.IsVisible; }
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
            CellController cellController = !_cell.Core.Cells.ContainsKey(point) ? null : _cell.Core.Cells[point];
            return cellController == null || !cellController.IsVisible;
        }
    }
}
