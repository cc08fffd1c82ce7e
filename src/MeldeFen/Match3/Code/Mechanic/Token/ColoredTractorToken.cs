using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	/// <summary>
	/// Coloured tractor that matches like a plain piece. When it pops it drives along its row and
	/// removes every piece there, covered ones included; the pieces go one after another by
	/// distance.
	/// </summary>
	public class ColoredTractorToken : AbstractColorToken
	{
		public override void InitColor(TokenColor? tokenColor, bool forceLoadColor = false)
		{
			Color = (Core.loadColors || forceLoadColor) && tokenColor != null ? tokenColor.Value : RandomColor();
		}

		protected override void UpdateSpriteColor()
		{
			sprite.SetSprite(SimpleToken.GetSpriteId(sprite, _color));
		}

		/// <summary>
		/// The other cells of its row, nearest first.
		/// </summary>
		public override OrderedSet<RectPoint> SelectVictims()
		{
			var victims = new OrderedSet<RectPoint>();
			for (var d = 1; d < Core.width; d++) {
				foreach (var x in new[] {Point.X - d, Point.X + d}) {
					if (x >= 0 && x < Core.width) {
						victims.Add(new RectPoint(x, Point.Y));
					}
				}
			}
			return victims;
		}

		protected override void OnPop()
		{
			base.OnPop();
			var points = SelectVictims();
			Core.PopTokens(new M3Core.PopContext {
				host = this,
				byTractor = true,
				points = points,
				tokens = Core.Lock(Core.GetBombReadyTokensByPoints(points), "Lock"),
				affectNeighbours = false
			});
		}
	}
}
