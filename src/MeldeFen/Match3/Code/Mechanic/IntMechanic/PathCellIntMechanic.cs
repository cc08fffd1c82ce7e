/*
 * Draws a path cover from the dog path node's covers through CoverCellIntMechanic.UpdateCoverView.
 * It then sends UpdateMechanicView with the cell's point to each part on the cell, and parts
 * without a receiver are skipped.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class PathCellIntMechanic : AbstractCellIntMechanic
	{
		public override string MechanicKey
		{
			get
			{
				return "PathCell";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				return 2;
			}
		}

		public PathCellIntMechanic(CellController cell)
			: base(cell)
		{
		}

		protected override void UpdateMechanicView()
		{
			CoverCellIntMechanic.UpdateCoverView(Cell, "cover", IntValue, AbstractMechanicNode<DogPathMechanicNode>.Instance.Covers);
			foreach (Transform value in Cell.parts.Values)
			{
				value.SendMessage("UpdateMechanicView", Cell.Point, SendMessageOptions.DontRequireReceiver);
			}
		}

		public override void OnCtrlPlus()
		{
			// Ctrl+Plus and Ctrl+Minus keep the level within 0 to 1.
			IntValue = Mathf.Clamp(IntValue + 1, 0, 1);
		}

		public override void OnCtrlMinus()
		{
			IntValue = Mathf.Clamp(IntValue - 1, 0, 1);
		}
	}
}
