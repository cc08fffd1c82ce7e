/*
 * Shows an egg-exit mark on a cell while its value is set. While the mechanic is attached, it
 * moves the cell to local y 30 whenever the cell raises its toolbar tile view event.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class EggExitCellIntMechanic : AbstractCellIntMechanic
	{
		public override string MechanicKey
		{
			get
			{
				return "EggExit";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				return 2;
			}
		}

		public EggExitCellIntMechanic(CellController cell)
			: base(cell)
		{
			cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
		}

		protected override void UpdateMechanicView()
		{
			AbstractToken.UpdateTokenPartView(Cell.parts, BoolValue, "hasEggExit", Cell.transform, AbstractMechanicNode<EggMechanicNode>.Instance.EggExit, AbstractToken.SimplyRemovePart);
		}

		public void UpdateForToolbarTileView()
		{
			Cell.transform.SetLocalY(30f);
		}

		public override void Clear()
		{
			base.Clear();
			// Unsubscribing here stops a cleared mechanic from still moving the cell.
			Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
		}
	}
}
