/*
 * A bomb with the same plus-shaped blast and BombsMatch4 target count as BombMatch4. Run also
 * sends it rolling: it swaps step by step with the tokens in one direction and goes off where it
 * stops.
 */
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using UnityEngine;
using Gamelogic.Grids;
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Token {
	public class BombMatch4Ball : AbstractBomb {
		public override int BombPrice => 1;

		public override OrderedSet<RectPoint> SelectVictims() {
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

		public void Run(RectPoint direction) {
			Core.tokens.TryGetValue(Point + direction, out var token);

			Sequence execution = DOTween.Sequence();
			// The neighbour is re-read after each swap, and the loop ends only when no token is
			// found, so each SimplySwap call must move this bomb or change Core.tokens at once.
			while (token != null) {
				execution.Append(ButterflyToken.SimplySwap(this, token, null, null, .15f));
				Core.tokens.TryGetValue(Point + direction, out token);
			}

			execution.AppendCallback(() =>
			{
				// Point is read when the callback runs, after all swaps; Core.Control must be a
				// ClassicM3Control.
				var c = Core.Control as ClassicM3Control;
				c.ActivateBombByDoubleClick(Point);
			});
		}
	}
}
