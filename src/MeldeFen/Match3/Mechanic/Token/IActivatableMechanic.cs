/*
 * A mechanic that can be activated.
 */
namespace MeldeFen.Match3.Mechanic.Token
{
	public interface IActivatableMechanic
	{
		void Activate();
	}
}
