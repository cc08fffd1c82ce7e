/*
 * Undoable command that loads a cell's settings from JSON args at a grid point. It saves the
 * cell's prior JSON first, so Undo can reload it, or clear the cell when there was none. Both
 * paths refresh the target, notify the editor and update all cells.
 */
using Assets.Scripts.Json;
using Gamelogic.Grids;
using Gamelogic.Extensions;
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Code.M3EditorUI {
    public class InsertCellCommand : M3Command {
        public InsertCellCommand(RectPoint currentPoint, NewJsonCell cellJson) {
            _currentPoint = currentPoint;
            _cellJson = cellJson;
        }

        public override void Execute() {
            var cell = utils.Core.Cells[_currentPoint];
            // This snapshot is taken on every Execute, so a Redo saves the state it is about to
            // overwrite.
            _prevCellJson = cell.ToJson();
            cell.LoadArgs(_cellJson.args);
            cell.UpdateTargetOnToggle();
            cell.RunOnEditorInsert();
            utils.OnChange();
            M3Core.Instance.UpdateCells();
        }

        public override void Undo() {
            var cell = utils.Core.Cells[_currentPoint];
            if (_prevCellJson == null)
                cell.Clear(false);
            else
                cell.LoadArgs(_prevCellJson.args);
            cell.UpdateTargetOnToggle();
            utils.OnChange();
            M3Core.Instance.UpdateCells();
        }

        public override void Redo() {
            Execute();
        }

        private readonly RectPoint _currentPoint;
        private NewJsonCell _cellJson;
        private NewJsonCell _prevCellJson;
    }
}
