/*
 * Updates its target and reports whether its collectable number may change.
 */
namespace MeldeFen.Match3.Code.Token
{
    public interface ICanUpdateTarget
    {
        void UpdateTarget();
        bool CanChangeCollectableNumber { get; }
    }
}
