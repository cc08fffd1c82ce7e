/*
 * Implements a fixed, non-removable glass block that every neighbour pop hits. Each hit lowers its
 * cell's arrow-mechanic lily closure level by one with a crack sound, stopping at zero, while the
 * block itself stays.
 */
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Token
{
	public class GlassBlockToken2 : AbstractToken
	{
	    public override bool IsFixed
	    {
	        get { return true; }
	    }

	    public override bool IsInteractive
	    {
	        get { return false; }
	    }

	    public override bool CanBeRemovedByThisPop
	    {
	        get { return false; }
	    }

        protected override void OnNeighbourPop(AbstractToken token, System.Collections.Generic.HashSet<AbstractToken> set)
        {
            set.Add(this);
        }

        protected override void OnPop()
        {
            CellController here = Core.Cells[Point];
            ArrowCellIntMechanic mechanic = here.GetMechanic<ArrowCellIntMechanic>();
            // At zero the pop is silent and changes nothing.
            if (mechanic.ClosedLevelOnLilly > 0)
            {
                mechanic.ClosedLevelOnLilly--;
                Core.SoundController.Play(NutMechanicNode.Instance.NutCrackSound);
            }
        }
    }
}
