/*
 * Undoable command that removes a cell at a grid point and brings it back on Undo by toggling it.
 * The editor and all cells are refreshed after either step.
 */
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.M3EditorUI {
    public class RemoveCellCommand : M3Command {
        public RemoveCellCommand(CellController currentCell, RectPoint currentPoint) {
            _currentCell = currentCell;
            _currentPoint = currentPoint;
        }

        public override void Execute() {
            utils.RemoveCell(_currentCell, _currentPoint);
            utils.OnChange();
            utils.Core.UpdateCells();
        }

        public override void Undo() {
            // Undo relies on ToggleCell turning the removed cell back on.
            utils.ToggleCell(_currentCell, _currentPoint);
            utils.OnChange();
            utils.Core.UpdateCells();
        }

        public override void Redo() {
            Execute();
        }
        
        private readonly CellController _currentCell;
        private readonly RectPoint _currentPoint;
    }
}
