/*
 * A bomb whose blast joins a 5-wide, 9-tall band, a 9-wide, 5-tall band and the diagonals out to
 * three steps, 69 points in all. Popping it while free counts toward BombsMatch7.
 */
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Mechanic.Token;
using DG.Tweening;
using UnityEngine;
using Gamelogic.Grids;
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Token {
	public class BombMatch7 : AbstractBomb, ICollectableMechanic {
		public override int BombPrice => 4;

		public override OrderedSet<RectPoint> SelectVictims() {
			OrderedSet<RectPoint> victims = new OrderedSet<RectPoint>
			{
				Point
			};
			// The five-point row is pushed north and south 1 to 4 steps, giving 45 points; the
			// column call adds another 45, of which 25 overlap.
			BuildOneDirection(victims,
				new[]
					{Point + RectPoint.West, Point, Point + RectPoint.East, Point + RectPoint.West*2, Point + RectPoint.East*2},
				new[] {RectPoint.North, RectPoint.South},
				5);
			BuildOneDirection(victims,
				new[]
					{Point + RectPoint.North, Point, Point + RectPoint.South, Point + RectPoint.South*2, Point + RectPoint.North*2},
				new[] {RectPoint.West, RectPoint.East},
				5);
			// Diagonal steps 1 and 2 fall inside the bands; only the four points three steps out
			// are new.
			BuildOneDirection(victims,
				new[] {Point},
				new[]
				{
					RectPoint.SouthEast, RectPoint.SouthWest, RectPoint.NorthEast,
					RectPoint.NorthWest
				},
				4);
			return victims;
		}

		private static void BuildOneDirection(OrderedSet<RectPoint> set,
			RectPoint[] list, RectPoint[] directions, int deepness) {
			for (int i = 0; i < list.Length; i++) {
				RectPoint listed = list[i];
				set.Add(listed);
			}

			for (var i = 1; i < deepness; i++) {
				for (int j = 0; j < list.Length; j++) {
					for (int k = 0; k < directions.Length; k++) {
						set.Add(list[j] + directions[k] * i);
					}
				}
			}
		}

		protected override void OnPop() {
			base.OnPop();
			if (IsFree) {
				Core.PuzzleValues.IncTarget(PuzzleTargetType.BombsMatch7, TokenColor.All, 1);
			}
		}

		public PuzzleTargetType PuzzleTargetType => PuzzleTargetType.BombsMatch7;
	}
}
