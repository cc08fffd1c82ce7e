using System.Collections.Generic;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Grids;

namespace Assets.Scripts.Json
{
	/// <summary>
	/// Questions about a level's layout that need no board.
	/// </summary>
	public static class NewPuzzleJsonAlgorithms
	{
		private static readonly RectPoint[] FallDirections = {RectPoint.South, RectPoint.SouthWest, RectPoint.SouthEast};

		/// <summary>
		/// The visible cells that falling tokens can reach: from the top of each column and from
		/// token-emitting cells, straight down or sliding diagonally, through hollow hidden cells,
		/// but not through other hidden cells or fixed tokens. With onlyEmpty, cells that already
		/// hold a token are left out.
		/// </summary>
		public static HashSet<RectPoint> FindAccessibleCells(NewPuzzleJson puzzle, bool onlyEmpty, Dictionary<RectPoint, AbstractToken> tokens)
		{
			var hidden = new HashSet<RectPoint>();
			var hollow = new HashSet<RectPoint>();
			var sources = new List<RectPoint>();
			foreach (var c in puzzle.emptyCells) {
				hidden.Add(new RectPoint(c.x, c.y));
			}
			foreach (var c in puzzle.productiveCells) {
				sources.Add(new RectPoint(c.x, c.y));
			}
			foreach (var c in puzzle.teleportExitCells) {
				sources.Add(new RectPoint(c.x, c.y));
			}
			foreach (var c in puzzle.cells) {
				if (c == null || c.args == null) {
					continue;
				}
				var p = new RectPoint(c.x, c.y);
				bool flag;
				if (c.args.flags.TryGetValue("hidden", out flag) && flag) {
					hidden.Add(p);
				}
				if (Level(c.args, "HollowCell") == 1) {
					hollow.Add(p);
				}
				if (Level(c.args, "ProductiveCell") > 0 || Level(c.args, "TeleportExit") > 0) {
					sources.Add(p);
				}
			}
			for (var x = 0; x < puzzle.width; x++) {
				sources.Add(new RectPoint(x, puzzle.height - 1));
			}

			var reached = new HashSet<RectPoint>();
			var queue = new Queue<RectPoint>();
			foreach (var p in sources) {
				if (IsOpen(p, puzzle, hidden, hollow, tokens) && reached.Add(p)) {
					queue.Enqueue(p);
				}
			}
			while (queue.Count > 0) {
				var p = queue.Dequeue();
				foreach (var d in FallDirections) {
					var next = p + d;
					if (!reached.Contains(next) && IsOpen(next, puzzle, hidden, hollow, tokens)) {
						reached.Add(next);
						queue.Enqueue(next);
					}
				}
			}

			var result = new HashSet<RectPoint>();
			foreach (var p in reached) {
				if (!hidden.Contains(p) && !(onlyEmpty && tokens.ContainsKey(p))) {
					result.Add(p);
				}
			}
			return result;
		}

		private static bool IsOpen(RectPoint p, NewPuzzleJson puzzle, HashSet<RectPoint> hidden, HashSet<RectPoint> hollow, Dictionary<RectPoint, AbstractToken> tokens)
		{
			if (p.X < 0 || p.Y < 0 || p.X >= puzzle.width || p.Y >= puzzle.height) {
				return false;
			}
			if (hidden.Contains(p) && !hollow.Contains(p)) {
				return false;
			}
			AbstractToken token;
			return !tokens.TryGetValue(p, out token) || token == null || !token.IsFixed;
		}

		private static int Level(JsonArgs args, string key)
		{
			Dictionary<string, int> mechArgs;
			int level;
			return args.mechArgs.TryGetValue(key, out mechArgs) && mechArgs != null && mechArgs.TryGetValue("level", out level) ? level : 0;
		}
	}
}
