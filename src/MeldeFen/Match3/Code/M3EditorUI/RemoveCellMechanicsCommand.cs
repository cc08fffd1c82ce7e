/*
 * Undoable command that clears a cell's mechanics and keeps the cell's JSON from just before, so
 * Undo can reload those args.
 */
using Assets.Scripts.Json;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.M3EditorUI {
    public class RemoveCellMechanicsCommand : M3Command {
        public RemoveCellMechanicsCommand(CellController currentCell, RectPoint currentPoint) {
            _currentCell = currentCell;
            _currentPoint = currentPoint;
        }

        public override void Execute() {
            _prevJson = _currentCell.ToJson();

            // The snapshot must be taken before this clear, or Undo would reload the cleared
            // state.
            _currentCell.Clear(true);
            _currentCell.UpdateTargetOnClearMechanics();
            
            utils.OnChange();
        }

        public override void Undo() {
            _currentCell.LoadArgs(_prevJson.args);

            utils.OnChange();
        }

        public override void Redo() {
            Execute();
        }

        private readonly CellController _currentCell;
        private readonly RectPoint _currentPoint;
        private NewJsonCell _prevJson;
    }
}
