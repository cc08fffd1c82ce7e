/*
 * Exposes a collectable mechanic, which names its puzzle target type.
 */
using MeldeFen.Match3.Mechanic.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token.Collectable
{
    public interface IColleclableHolder
    {
        ICollectableMechanic Collectable { get; }
    }
}
