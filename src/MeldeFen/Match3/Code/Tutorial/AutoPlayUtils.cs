using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Tutorial
{
    /// <summary>
    /// Moves of the autoplay, which plays levels by itself to test them.
    /// </summary>
    public static class AutoPlayUtils
    {
        /// <summary>
        /// In slow autoplay no move is made by the control's update; each move is asked for with
        /// M3Core.NextMove.
        /// </summary>
        public static bool slowAutoPlay;

        /// <summary>
        /// Plays one move once the board is still: the swap the scanner rates best, else a bomb set
        /// off in place, else a swap of two neighbouring rainbows. With none of these the control's
        /// shuffle takes over.
        /// </summary>
        public static void NextMoveImpl()
        {
            var core = M3Core.Instance;
            if (core.movingTokens.Count > 0 || core.ReadyToActivateTokens.Count > 0 || core.GoingToPopAttempt.Count > 0)
            {
                return;
            }

            var move = core.Scanner.ScanFor2();
            if (move != null)
            {
                core.SwapTokens(new List<RectPoint> { move.one, move.GetKeyPoint() });
                return;
            }

            var control = (ClassicM3Control)core.Control;
            var bomb = control.FindActiveBomb();
            if (bomb == null)
            {
                return;
            }
            if (bomb.IsNormalBomb)
            {
                control.ActivateBombByDoubleClick(bomb.Point);
                return;
            }
            var rainbow = RectPoint.MainDirections.Select(d => bomb.Point + d)
                .FirstOrDefault(p => core.tokens.ContainsKey(p) && core.tokens[p] is RainbowToken);
            core.SwapTokens(new List<RectPoint> { bomb.Point, rainbow });
        }
    }
}
