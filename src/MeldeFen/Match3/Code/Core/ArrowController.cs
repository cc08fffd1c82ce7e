using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Code.Core
{
    /// <summary>
    /// The water current of arrow cells. Each arrow points at the next cell of its chain; after a
    /// move, once the board has settled, the tokens and lily pads on every chain advance one cell
    /// along the arrows, and the content of a chain's last cell goes round to its first cell.
    /// </summary>
    public class ArrowController
    {
        private const float MoveDuration = 0.3f;

        private readonly M3Core _core;

        private readonly List<List<CellController>> _chains = new List<List<CellController>>();

        private int _pendingSwaps;

        public ArrowController(M3Core core)
        {
            _core = core;
        }

        /// <summary>
        /// Counts a move; the current runs once for the moves made since it last ran.
        /// </summary>
        public void IncSwaps()
        {
            _pendingSwaps++;
        }

        /// <summary>
        /// Chains start at arrow cells no arrow points to; the cells left after those form closed
        /// loops. Where two arrows point at one cell, the later chain stops before it.
        /// </summary>
        public void UpdateChains()
        {
            _chains.Clear();
            var arrows = _core.Cells.Values.Where(IsArrowCell).ToList();
            var pointedAt = new HashSet<CellController>(arrows.Select(Next).Where(c => c != null));
            var visited = new HashSet<CellController>();
            foreach (var start in arrows.Where(c => !pointedAt.Contains(c)).Concat(arrows))
            {
                var chain = new List<CellController>();
                for (var cell = start; cell != null && visited.Add(cell); cell = Next(cell))
                {
                    chain.Add(cell);
                }
                if (chain.Count > 1)
                {
                    _chains.Add(chain);
                }
            }
        }

        private static bool IsArrowCell(CellController cell)
        {
            return cell.IsVisible && cell["ArrowCell"] > 0;
        }

        private CellController Next(CellController cell)
        {
            CellController next;
            _core.Cells.TryGetValue(cell.Point + cell.GetMechanic<ArrowCellIntMechanic>().GetDirection(), out next);
            return next != null && IsArrowCell(next) ? next : null;
        }

        public void TryMoveByArrows()
        {
            if (_pendingSwaps == 0)
            {
                return;
            }
            _pendingSwaps = 0;

            var moved = false;
            foreach (var chain in _chains)
            {
                moved |= MoveChain(chain);
            }
            if (moved)
            {
                _core.SoundController.Play(AbstractMechanicNode<WaterMechanicNode>.Instance.ArrowMoveSwoosh);
            }
        }

        /// <summary>
        /// A chain with a moving token waits for the next move. Tokens are moved in the model at
        /// once and tweened to their new cells; when they land they are checked for matches and the
        /// chain's columns are flagged for gravity.
        /// </summary>
        private bool MoveChain(List<CellController> chain)
        {
            var tokens = chain.Select(c => c.Token).ToList();
            if (tokens.Any(t => t != null && t.IsMoving))
            {
                return false;
            }
            var lillies = chain.Select(c => c.GetLilly()).ToList();

            foreach (var token in tokens.Where(t => t != null))
            {
                _core.RemoveTokenFromModel(token.Point);
            }

            var seq = DOTween.Sequence();
            for (var i = 0; i < chain.Count; i++)
            {
                var to = chain[(i + 1) % chain.Count];
                var token = tokens[i];
                if (token != null)
                {
                    _core.AddTokenToModel(to.Point, token);
                    _core.MarkAsMoving(token, "ArrowController");
                    seq.Join(token.transform.DOLocalMove(_core.map[to.Point], MoveDuration));
                }

                var lilly = lillies[i];
                if (lilly == null)
                {
                    to.parts.Remove("lilly");
                    continue;
                }
                lilly.parent = to.transform;
                to.ReplaceLilly(lilly);
                seq.Join(lilly.DOLocalMove(new Vector3(0, 0, lilly.localPosition.z), MoveDuration));
            }

            seq.AppendCallback(() =>
            {
                foreach (var token in tokens.Where(t => t != null))
                {
                    _core.ClearMovingMark(token, "ArrowController");
                    _core.GoingToPopAttempt.Add(token);
                }
                foreach (var cell in chain)
                {
                    _core.Gravity.TEST_MarkedForFallDown[cell.Point.X] = true;
                }
            });
            return true;
        }

        public void Clear()
        {
            _chains.Clear();
            _pendingSwaps = 0;
        }
    }
}
