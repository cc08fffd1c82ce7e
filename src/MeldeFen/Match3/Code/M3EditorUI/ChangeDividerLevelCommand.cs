/*
 * Undoable command that changes the divider level on the border between two grid points by a
 * stored delta, through the CellDividersMechanicNode instance. Undo applies the negated delta, so
 * an Execute with delta 2 followed by Undo applies 2 and then -2.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.M3EditorUI {
    public class ChangeDividerLevelCommand : M3Command {
        public ChangeDividerLevelCommand(RectPoint p1, RectPoint p2, int delta) {
            _p1 = p1;
            _p2 = p2;
            _delta = delta;
        }

        public override void Execute() {
            AbstractMechanicNode<CellDividersMechanicNode>.Instance.IncBorderBetween(_p1, _p2, _delta);
        }

        public override void Undo() {
            AbstractMechanicNode<CellDividersMechanicNode>.Instance.IncBorderBetween(_p1, _p2, -_delta);
        }

        public override void Redo() {
            Execute();
        }

        private RectPoint _p1;
        private RectPoint _p2;
        private int _delta;
    }
}
