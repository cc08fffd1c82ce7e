/*
 * Makes a cell hollow: while the value is set, the cell shows the hollow mark and is hidden.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class HollowCellIntMechanic : AbstractCellIntMechanic
	{
		public override string MechanicKey
		{
			get
			{
				return "HollowCell";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				return 2;
			}
		}

		public HollowCellIntMechanic(CellController cell)
			: base(cell)
		{
		}

		protected override void UpdateMechanicView()
		{
			AbstractToken.UpdateTokenPartView(Cell.parts, BoolValue, "isHollow", Cell.transform, AbstractMechanicNode<HollowCellMechanicNode>.Instance.HollowMark, AbstractToken.SimplyRemovePart);
			Cell.IsVisible = !BoolValue;
		}

		protected override void LoadArgsInternal(JsonArgs args)
		{
			base.LoadArgsInternal(args);
			// After the value is loaded, any token in the cell is removed, whatever the loaded
			// value is.
			if (Cell.Token != null)
			{
				Singleton<M3Core>.Instance.RemoveByPoint(Cell.Point);
			}
		}
	}
}
