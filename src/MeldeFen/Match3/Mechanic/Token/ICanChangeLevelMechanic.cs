/*
 * A mechanic with a settable integer value and a ValuesLimit.
 */
namespace MeldeFen.Match3.Mechanic.Token
{
	public interface ICanChangeLevelMechanic
	{
		int IntValue { get; set; }
		int ValuesLimit { get; }

	}
}
