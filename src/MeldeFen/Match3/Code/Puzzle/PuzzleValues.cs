/*
 * Tracks puzzle progress as a list of PuzzleTarget tallies keyed by target type and token color,
 * alongside complete, failed and all-bombs-cleared flags. IncTarget adds to a tally, creating it
 * on first use, and caps it at the amount required by the core's matching target instance. It then
 * asks the core to refresh the targets view. GetValue reads a tally back and returns 0 when none
 * exists.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle
{
    public class PuzzleValues
    {
        public bool IsComplete;
        public bool IsFailed;
        public bool AllBombsCleared;
        readonly List<PuzzleTarget> _list = new List<PuzzleTarget>();

        public void IncTarget(PuzzleTargetType puzzleTargetType, TokenColor tokenColor = TokenColor.All, int value = 1)
        {
            // With TokenColor.All the color is ignored, so the first tally of that type of any
            // color is matched. A tally created here under All stores All as its color.
            var target = _list.Find(t => t.type == puzzleTargetType && (tokenColor == TokenColor.All || t.tokenColor == tokenColor));
            if(target == null)
            {
                target = new PuzzleTarget {type = puzzleTargetType, tokenColor = tokenColor};
                _list.Add(target);
            }
            target.amount += value;
            var targetInstInCore = Singleton<M3Core>.Instance.GetPuzzleTargetInstByType(puzzleTargetType, tokenColor);
            // The cap applies only when the core has a matching instance with a positive amount.
            // For example, with 10 required, a tally of 8 and a value of 5, the total of 13 is
            // clamped to 10.
            if(targetInstInCore != null && targetInstInCore.amount > 0 && target.amount > targetInstInCore.amount)
            {
                target.amount = targetInstInCore.amount;
            }
            Singleton<M3Core>.Instance.UpdateTargetsView();
        }

        public int GetValue(PuzzleTargetType type, TokenColor tokenColor = TokenColor.All)
        {
            // Uses the same matching as IncTarget, so asking with All returns the first tally of
            // that type, whatever its color.
            var target = _list.Find(t => t.type == type && (tokenColor == TokenColor.All || t.tokenColor == tokenColor));
            return target == null ? 0 : target.amount;
        }

        public void SetFailed()
        {
            IsFailed = true;
        }

        public bool IsCompleteOrFailed
        {
            get { return IsComplete || IsFailed; }
        }
    }
}
