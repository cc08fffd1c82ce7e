/*
 * Marks a cell's token color as fixed and shows a mark while the value is set. On load, a set cell
 * copies the color from the puzzle's saved token entry at the same x and y onto the token in the
 * core's token map, when both exist.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Mechanic.IntMechanic
{
	public class FixedColorCellIntMechanic : AbstractCellIntMechanic
	{
		public override string MechanicKey
		{
			get
			{
				return "FixedColorCell";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				return 2;
			}
		}

		public FixedColorCellIntMechanic(CellController cell)
			: base(cell)
		{
		}

		protected override void UpdateMechanicView()
		{
			AbstractToken.UpdateTokenPartView(Cell.parts, BoolValue, "colorFixedMark", Cell.transform, AbstractMechanicNode<CellMechanicNode>.Instance.ColorFixedMark, AbstractToken.SimplyRemovePart);
		}

		protected override void LoadArgsInternal(JsonArgs args)
		{
			base.LoadArgsInternal(args);
			if (!BoolValue)
			{
				return;
			}
			AbstractToken token;
			M3Core instance = Singleton<M3Core>.Instance;
			// TryGetValue leaves token null when no token sits at this point, and the check below
			// handles that case.
			instance.tokens.TryGetValue(Cell.Point, out token);
			if (token != null)
			{
				JsonToken jsonToken = instance.Puzzle.tokens.Find((JsonToken t) => t.x.Equals(Cell.Point.X) && t.y.Equals(Cell.Point.Y));
				if (jsonToken != null)
				{
					token.Color = (TokenColor)jsonToken.color;
				}
			}
		}
	}
}
