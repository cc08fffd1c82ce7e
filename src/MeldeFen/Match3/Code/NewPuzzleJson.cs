using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic;
using Gamelogic.Grids;

namespace Assets.Scripts.Json
{
	/// <summary>
	/// A match-3 level as stored in Resources/M3Puzzles. Tokens not listed are random plain tokens.
	/// Cell mechanics live in cells; the older per-feature cell lists are still read on load.
	/// </summary>
	[Serializable]
	public class NewPuzzleJson
	{
		public int width;
		public int height;
		public int colors = 5;
		public int maxSteps = 10;
		public int maxTime;
		public int maxRainbowValue = 5;

		public List<PuzzleTarget> targets = new List<PuzzleTarget>();
		public List<JsonToken> tokens = new List<JsonToken>();
		public List<NewJsonCell> cells = new List<NewJsonCell>();
		public Dictionary<string, JsonMechanic> Mechanics = new Dictionary<string, JsonMechanic>();

		// Older levels: one list per cell feature.
		public List<JsonCell> emptyCells = new List<JsonCell>();
		public List<JsonCell> tiledCells = new List<JsonCell>();
		public List<JsonCell> teleportEntryCells = new List<JsonCell>();
		public List<JsonCell> teleportExitCells = new List<JsonCell>();
		public List<JsonCell> eggExitCells = new List<JsonCell>();
		public List<JsonCell> productiveCells = new List<JsonCell>();
		public List<JsonCell> fixedColorCells = new List<JsonCell>();
		public List<JsonCell> borderCells = new List<JsonCell>();
		public List<JsonCell> arrowCells = new List<JsonCell>();
		public List<JsonCell> treasureCells = new List<JsonCell>();
		public List<JsonCell> coverCells = new List<JsonCell>();

		/// <summary>
		/// Tidies the data before a load: missing lists become empty and null entries (and cells
		/// without args) are dropped. The level itself is kept.
		/// </summary>
		public void Clear()
		{
			targets = Tidy(targets);
			tokens = Tidy(tokens);
			cells = Tidy(cells);
			cells.RemoveAll(c => c.args == null);
			Mechanics = Mechanics ?? new Dictionary<string, JsonMechanic>();
			emptyCells = Tidy(emptyCells);
			tiledCells = Tidy(tiledCells);
			teleportEntryCells = Tidy(teleportEntryCells);
			teleportExitCells = Tidy(teleportExitCells);
			eggExitCells = Tidy(eggExitCells);
			productiveCells = Tidy(productiveCells);
			fixedColorCells = Tidy(fixedColorCells);
			borderCells = Tidy(borderCells);
			arrowCells = Tidy(arrowCells);
			treasureCells = Tidy(treasureCells);
			coverCells = Tidy(coverCells);
		}

		private static List<T> Tidy<T>(List<T> list) where T : class
		{
			if (list == null) {
				return new List<T>();
			}
			list.RemoveAll(item => item == null);
			return list;
		}

		/// <summary>
		/// Walls listed by side index (0..3) in each cell's indexes.
		/// </summary>
		public void LoadBorders()
		{
			LoadLegacy(borderCells, "CellDividers", c => c.indexes.Distinct().ToDictionary(i => "border_" + i, i => i));
		}

		public void LoadArrows()
		{
			LoadLegacy(arrowCells, "ArrowCell", c => new Dictionary<string, int> {{"level", 1}, {"arrowDirection", c.arrowDirection}});
		}

		public void LoadTreaures()
		{
			LoadLegacy(treasureCells, MECH.TreasureCell, c => new Dictionary<string, int> {{"level", c.treasureLevel}});
		}

		public void LoadCovers()
		{
			LoadLegacy(coverCells, "CoverCell", c => new Dictionary<string, int> {{"level", c.coverLevel}});
		}

		/// <summary>
		/// Gives each listed cell of the board the mechanic with args built from the entry; entries
		/// off the board are skipped.
		/// </summary>
		private static void LoadLegacy(List<JsonCell> list, string key, Func<JsonCell, Dictionary<string, int>> args)
		{
			var cells = M3Core.Instance.Cells;
			foreach (var jsonCell in list) {
				CellController cell;
				if (cells.TryGetValue(new RectPoint(jsonCell.x, jsonCell.y), out cell)) {
					cell.GetMechanic(key).LoadArgs(new JsonArgs(key, args(jsonCell)));
				}
			}
		}
	}
}
