/*
 * Undoable command that shifts the color of the token at a grid point by a signed step; Undo
 * shifts by the negated step, so a shift of 1 is reversed by -1.
 */
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.M3EditorUI {
    public class ChangeTokenColorCommand : M3Command {
        public ChangeTokenColorCommand(RectPoint currentPoint, int shift) {
            _currentPoint = currentPoint;
            _shift = shift;
        }

        public override void Execute() {
            // The token is looked up on each run, so the command acts on whichever token is at the
            // point at that moment.
            utils.ChangeColor(utils.Core.Cells[_currentPoint].Token, _shift);
        }

        public override void Undo() {
            utils.ChangeColor(utils.Core.Cells[_currentPoint].Token, -_shift);
        }

        public override void Redo() {
            Execute();
        }

        private RectPoint _currentPoint;
        private int _shift;
    }
}
