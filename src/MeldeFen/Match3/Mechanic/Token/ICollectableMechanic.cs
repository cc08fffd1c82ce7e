/*
 * Names the puzzle target type a collectable counts toward.
 */
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Mechanic.Token
{
    public interface ICollectableMechanic
    {
        PuzzleTargetType PuzzleTargetType { get; }
    }
}
