namespace MeldeFen.Match3.Code.Core
{
    /// <summary>
    /// Keeps the treasure bookkeeping in step with the editor: every cell changed in the editor
    /// (inserted, shown or hidden) makes the TreasureController collect the board's treasures again.
    /// </summary>
    public class EditorTreasureControl
    {
        private readonly M3Core _core;

        public EditorTreasureControl(M3Core core)
        {
            _core = core;
            CellController.CellModifiedEvent += OnCellModified;
        }

        private void OnCellModified(CellController cell)
        {
            _core.TreasureController.UpdateAll();
        }
    }
}
