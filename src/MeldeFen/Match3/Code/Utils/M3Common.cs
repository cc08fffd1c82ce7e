using MeldeFen.Match3.Token;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Utils
{
	/// <summary>
	/// Board helpers shared by the core, the editor and the mechanics.
	/// </summary>
	public static class M3Common
	{
		public static readonly RectPoint[] NeighbourDirections = {RectPoint.North, RectPoint.East, RectPoint.South, RectPoint.West};

		/// <summary>
		/// Keeps a colour inside the playable range, Red to Orange.
		/// </summary>
		public static TokenColor ClampColor(TokenColor color)
		{
			if (color < TokenColor.Red) {
				return TokenColor.Red;
			}
			return color > TokenColor.Orange ? TokenColor.Orange : color;
		}

		/// <summary>
		/// Steps through AbstractColorToken.ColorList and wraps at both ends, so shifting by n and
		/// then by -n gives the colour back. A colour outside the list (All) steps to the first
		/// colour going up and to the last going down.
		/// </summary>
		public static TokenColor ShiftColorBy(this TokenColor color, int delta)
		{
			var list = AbstractColorToken.ColorList;
			var count = list.Count;
			var index = list.IndexOf(color);
			if (index < 0) {
				index = delta > 0 ? -1 : count;
			}
			index = ((index + delta) % count + count) % count;
			return list[index];
		}
	}
}
