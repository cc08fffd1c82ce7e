/*
 * A bomb whose blast is a 5x5 square minus its four corners, 21 points: the union of a 3-wide,
 * 5-tall band and a 5-wide, 3-tall band around the pivot. GetVictimsByPivot is static so the shape
 * can be computed for any point; popping while free counts toward BombsMatch5.
 */
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Mechanic.Token;
using DG.Tweening;
using UnityEngine;
using Gamelogic.Grids;
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Token {
	public class BombMatch5 : AbstractBomb, ICollectableMechanic {
		public override int BombPrice => 2;

		public override OrderedSet<RectPoint> SelectVictims() {
			RectPoint pivot = Point;
			OrderedSet<RectPoint> victims = GetVictimsByPivot(pivot);
			return victims;
		}

		public static OrderedSet<RectPoint> GetVictimsByPivot(RectPoint pivot) {
			OrderedSet<RectPoint> victims = new OrderedSet<RectPoint>
			{
				pivot
			};
			BuildOneDirection(victims,
				new[] {pivot + RectPoint.West, pivot, pivot + RectPoint.East},
				new[] {RectPoint.North, RectPoint.South});
			BuildOneDirection(victims,
				new[] {pivot + RectPoint.North, pivot, pivot + RectPoint.South},
				new[] {RectPoint.West, RectPoint.East});
			return victims;
		}

		protected override void OnPop() {
			base.OnPop();
			if (IsFree) {
				Core.PuzzleValues.IncTarget(PuzzleTargetType.BombsMatch5, TokenColor.All, 1);
			}
		}

		private static void BuildOneDirection(OrderedSet<RectPoint> set,
			RectPoint[] list, RectPoint[] directions) {
			// Expects exactly three list points and two directions. Each point is pushed 1 and 2
			// steps both ways, so the row W, pivot, E becomes a 3x5 band.
			for (int i = 0; i < 3; i++) {
				RectPoint listed = list[i];
				set.Add(listed);
			}

			for (var i = 1; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					for (int k = 0; k < 2; k++) {
						set.Add(list[j] + directions[k] * i);
					}
				}
			}
		}

		public PuzzleTargetType PuzzleTargetType => PuzzleTargetType.BombsMatch5;
	}
}
