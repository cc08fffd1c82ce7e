/*
 * Exposes an explicit minimum value.
 */
namespace MeldeFen.Match3.Mechanic.Token
{
    public interface IHaveExplicitMinValue
    {
        int MinValue { get; }
    }
}
