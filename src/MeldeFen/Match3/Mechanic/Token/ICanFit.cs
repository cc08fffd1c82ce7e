/*
 * Checks whether it fits a puzzle target, and sets one up.
 */
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Mechanic.Token
{
    public interface ICanFit
    {
        bool FitWith(PuzzleTargetInst puzzleTarget);
        void SetUpTarget(PuzzleTargetInst target);
    }
}
