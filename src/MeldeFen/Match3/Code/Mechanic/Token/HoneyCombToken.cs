/*
 * Drives a fixed, non-interactive honeycomb that puts honey on a neighbouring cell once the board
 * has gone some moves without honey. The core's move-completed event advances a move counter that
 * decides when the comb joins the activation queue. Activate then eats a random visible neighbour
 * that is empty or edible by honey, and does nothing if none qualifies. Clear resets the counter
 * for reuse.
 */
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class HoneyCombToken : HoneyLikeToken, IActivatableMechanic
    {
        /// <summary>
        /// Cycles through -1, 0 and 1, and is forced to -1 whenever more than one honey token is on
        /// the board.
        /// </summary>
        private int _moveCounter;

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        public override bool CanBeRemovedByThisPop
        {
            get { return false; }
        }

        private void OnEnable()
        {
            M3Core.Instance.MoveCompletedEvent += OnMoveCompleted;
            VisualPositionChangedEvent += UpdateVisual;
        }

        private void OnDisable()
        {
            M3Core.Instance.MoveCompletedEvent -= OnMoveCompleted;
            VisualPositionChangedEvent -= UpdateVisual;
        }

        public override void Clear()
        {
            base.Clear();
            _moveCounter = 0;
        }

        private void OnMoveCompleted(string source)
        {
            int numHoneyTokens = Core.tokens.Values.OfType<HoneyToken>().Count();
            if (numHoneyTokens > 1)
            {
                _moveCounter = -1;
                return;
            }
            if (numHoneyTokens == 0 && HoneyController.KilledHoney)
            {
                HoneyController.KilledHoney = false;
                _moveCounter = 0;
                return;
            }
            // Trace from 0 with no honey: the first move makes it 1, and the second queues the
            // comb and sets -1. Two more moves reach 1 again, so it fires on the 2nd move and
            // every 3rd after. With exactly one honey token the counter still cycles but nothing
            // is queued.
            if (_moveCounter == 1)
            {
                if (numHoneyTokens == 0)
                {
                    Core.ReadyToActivateTokens.Add(this);
                }
                _moveCounter = -1;
            }
            else
            {
                _moveCounter++;
            }
        }

        public void Activate()
        {
            List<CellController> candidates = new List<CellController>();
            foreach (RectPoint direction in RectPoint.MainDirections)
            {
                CellController cell;
                Core.Cells.TryGetValue(Point + direction, out cell);
                if (cell != null && cell.IsVisible)
                {
                    if (cell.Token == null || HoneyToken.IsTokenEatableByHoney(cell.Token, cell.Point))
                        candidates.Add(cell);
                }
            }
            if (candidates.Count > 0)
            {
                CellController cell = candidates.RandomItem();
                HoneyToken.EatTokenWithHoney(cell.Point);
            }
        }
    }
}
