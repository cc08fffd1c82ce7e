using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Core
{
    /// <summary>
    /// Tracks the treasures hidden under covers. A treasure is revealed once no cell it spans
    /// is covered any more; each treasure is revealed once.
    /// </summary>
    public class TreasureController
    {
        private readonly M3Core _core;

        private readonly List<TreasureCellIntMechanicBase> _treasures = new List<TreasureCellIntMechanicBase>();

        private readonly HashSet<TreasureCellIntMechanicBase> _revealed = new HashSet<TreasureCellIntMechanicBase>();

        public TreasureController(M3Core core)
        {
            _core = core;
        }

        /// <summary>
        /// Collects the board's treasures again; a treasure whose level dropped to 0 leaves the
        /// list. Toolbar cells are not on the board, so a call before a board exists does nothing.
        /// </summary>
        public void UpdateAll()
        {
            _treasures.Clear();
            if (_core.Cells == null)
            {
                return;
            }

            foreach (var cell in _core.Cells.Values)
            {
                var treasure = cell.TryGetMechanicByType<TreasureCellIntMechanicBase>();
                if (treasure != null && treasure.IntValue > 0)
                {
                    _treasures.Add(treasure);
                }
            }
            _revealed.RemoveWhere(t => !_treasures.Contains(t));
        }

        /// <summary>
        /// Called when the cover at point loses a level: the treasures spanning that point are
        /// revealed if they are now fully uncovered.
        /// </summary>
        public void RevealTreasure(RectPoint point)
        {
            foreach (var treasure in _treasures.ToList())
            {
                if (treasure.GetTreasurePoints().Contains(point) && !GetCoveredPoints(treasure).Any())
                {
                    Reveal(treasure);
                }
            }
        }

        /// <summary>
        /// Reveals every treasure on the board at once, covered or not (the editor's test key).
        /// </summary>
        public void RevealTreasure()
        {
            foreach (var treasure in _treasures.ToList())
            {
                Reveal(treasure);
            }
        }

        /// <summary>
        /// The covered cells over the treasures not yet revealed: where a hit brings a treasure
        /// closer.
        /// </summary>
        public IEnumerable<RectPoint> GetTargetPoints()
        {
            return _treasures.Where(t => !_revealed.Contains(t)).SelectMany(GetCoveredPoints).Distinct().ToList();
        }

        private IEnumerable<RectPoint> GetCoveredPoints(TreasureCellIntMechanicBase treasure)
        {
            return treasure.GetTreasurePoints()
                .Where(p => _core.Cells.TryGetValue(p, out var cell) && cell.IsVisible && cell["CoverCell"] > 0);
        }

        private void Reveal(TreasureCellIntMechanicBase treasure)
        {
            if (!_revealed.Add(treasure))
            {
                return;
            }
            treasure.OnRevealed();
        }

        public void Clear()
        {
            _treasures.Clear();
            _revealed.Clear();
        }
    }
}
