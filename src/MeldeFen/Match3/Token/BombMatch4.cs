/*
 * A bomb whose blast covers its own cell and its four orthogonal neighbours, a five-point plus
 * shape; when popped while free, it counts toward the BombsMatch4 target.
 */
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Mechanic.Token;
using DG.Tweening;
using Gamelogic.Grids;
using UnityEngine;
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Token {
	public class BombMatch4 : AbstractBomb, ICollectableMechanic {
		public override int BombPrice => 1;

		public override OrderedSet<RectPoint> SelectVictims() {
			// Point is added first, so it leads the ordered victim set.
			OrderedSet<RectPoint> victims = new OrderedSet<RectPoint> {Point};
			foreach (RectPoint direction in _neighbourDirections) {
				victims.Add(Point + direction);
			}

			return victims;
		}

		private readonly RectPoint[] _neighbourDirections = {
			RectPoint.North,
			RectPoint.East,
			RectPoint.South,
			RectPoint.West
		};

		protected override void OnPop() {
			base.OnPop();
			if (IsFree) {
				Core.PuzzleValues.IncTarget(PuzzleTargetType.BombsMatch4, TokenColor.All, 1);
			}
		}

		public PuzzleTargetType PuzzleTargetType => PuzzleTargetType.BombsMatch4;
	}
}
