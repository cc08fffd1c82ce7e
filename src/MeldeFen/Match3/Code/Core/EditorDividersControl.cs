using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Core
{
    /// <summary>
    /// Editor input while a divider is in the buffer: a press selects the wall between the cell
    /// under the pointer and its neighbour across the side nearest to the pointer.
    /// </summary>
    public class EditorDividersControl : ITouchHandler
    {
        private readonly M3Core _core;

        public EditorDividersControl(M3Core core)
        {
            _core = core;
        }

        /// <summary>
        /// The cell at point and the neighbour across the side of that cell nearest to position
        /// (a world position inside the cell).
        /// </summary>
        public RectPoint[] GetPoints(RectPoint point, Vector3 position)
        {
            Vector3 offset = position - _core.map[point];
            RectPoint side = Mathf.Abs(offset.x) > Mathf.Abs(offset.y)
                ? (offset.x > 0 ? RectPoint.East : RectPoint.West)
                : (offset.y > 0 ? RectPoint.North : RectPoint.South);
            return new[] { point, point + side };
        }

        public void OnDown(RectPoint point, Vector3 position)
        {
            RectPoint[] points = GetPoints(point, position);
            // A wall needs a cell on both sides; the board's outer edge has none.
            if (!_core.Cells.ContainsKey(points[1]))
            {
                return;
            }
            // Selecting a wall that does not exist yet creates it at the buffer's level.
            CellDividersMechanicNode.Instance.SetSelection(points[0], points[1]);
        }

        public void OnDrag(RectPoint point)
        {
        }

        public void OnUp(RectPoint point, Vector3 position)
        {
        }
    }
}
