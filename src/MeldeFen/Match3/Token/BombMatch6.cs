/*
 * A bomb whose blast joins a 3-wide, 7-tall band, a 7-wide, 3-tall band and the four diagonal
 * points two steps out, 37 points in all. Popping it while free counts toward BombsMatch6.
 */
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Mechanic.Token;
using DG.Tweening;
using UnityEngine;
using Gamelogic.Grids;
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Token {
	public class BombMatch6 : AbstractBomb, ICollectableMechanic {
		public override int BombPrice => 3;

		public override OrderedSet<RectPoint> SelectVictims() {
			OrderedSet<RectPoint> victims = new OrderedSet<RectPoint>
			{
				Point
			};
			BuildOneDirection(victims,
				new[] {Point + RectPoint.West, Point, Point + RectPoint.East},
				new[] {RectPoint.North, RectPoint.South},
				4);
			BuildOneDirection(victims,
				new[] {Point + RectPoint.North, Point, Point + RectPoint.South},
				new[] {RectPoint.West, RectPoint.East},
				4);
			// Deepness 3 gives diagonal steps 1 and 2; step 1 already lies inside the bands, so
			// only the four (±2,±2) points are new.
			BuildOneDirection(victims,
				new[] {Point},
				new[]
				{
					RectPoint.SouthEast, RectPoint.SouthWest, RectPoint.NorthEast,
					RectPoint.NorthWest
				},
				3);
			return victims;
		}

		private static void BuildOneDirection(OrderedSet<RectPoint> set,
			RectPoint[] list, RectPoint[] directions, int deepness) {
			for (int i = 0; i < list.Length; i++) {
				RectPoint listed = list[i];
				set.Add(listed);
			}

			// Steps run from 1 to deepness minus 1, so deepness 4 reaches three cells past each
			// list point.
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
				Core.PuzzleValues.IncTarget(PuzzleTargetType.BombsMatch6, TokenColor.All, 1);
			}
		}

		public PuzzleTargetType PuzzleTargetType => PuzzleTargetType.BombsMatch6;
	}
}
