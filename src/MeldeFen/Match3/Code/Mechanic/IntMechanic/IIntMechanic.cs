/*
 * A mechanic that also has a settable integer value.
 */
namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public interface IIntMechanic : IMechanic
    {
        int IntValue { get; set; }
    }
}
