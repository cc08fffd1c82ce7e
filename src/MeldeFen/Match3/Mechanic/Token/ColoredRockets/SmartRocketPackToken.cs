using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Mechanic.Token.ColoredRockets
{
	/// <summary>
	/// Coloured pack of rockets that falls in with the other pieces and matches by colour. When it
	/// pops it counts toward the SmartRockets goal and fires its rockets at the cells the level's
	/// goals still need, or else at random pieces.
	/// </summary>
	public class SmartRocketPackToken : AbstractColorToken, ICollectableMechanic
	{
		private const int RocketsInPack = 3;
		private const float FlightDuration = 0.6f;

		public PuzzleTargetType PuzzleTargetType {
			get { return PuzzleTargetType.SmartRockets; }
		}

		public override void Init(M3Core m3CoreArg)
		{
			base.Init(m3CoreArg);
			InitWithFrequencySetting();
		}

		public override void InitColor(TokenColor? tokenColor, bool forceLoadColor = false)
		{
			Color = (Core.loadColors || forceLoadColor) && tokenColor != null ? tokenColor.Value : RandomColor();
		}

		protected override void UpdateSpriteColor()
		{
			sprite.SetSprite(SimpleToken.GetSpriteId(sprite, _color));
		}

		protected override void OnPop()
		{
			base.OnPop();
			Core.PuzzleValues.IncTarget(PuzzleTargetType.SmartRockets, TokenColor.All, 1);
			var targets = GetTargetPoints(RocketsInPack);
			LaunchRockets(targets, new[] {Core.map[Point]}, this);
		}

		/// <summary>
		/// Up to count distinct cells: first those of unfinished goals, then cells of resting,
		/// interactive pieces, each group in random order.
		/// </summary>
		public static List<RectPoint> GetTargetPoints(int count)
		{
			var core = M3Core.Instance;
			var goalPoints = core.targets
				.Where(t => core.PuzzleValues.GetValue(t.Type, t.tokenColor) < t.amount)
				.SelectMany(t => t.GetTargetPoints())
				.Where(p => !core.IsNoCellOrHidden(p) && (!core.tokens.TryGetValue(p, out var t) || !t.IsMoving))
				.Distinct().ToList();
			var otherPoints = core.tokens.Values.Where(t => t.IsInteractiveAndFree).Select(t => t.Point).Except(goalPoints).ToList();
			var result = new List<RectPoint>();
			PickRandom(goalPoints, result, count);
			PickRandom(otherPoints, result, count);
			return result;
		}

		private static void PickRandom(List<RectPoint> from, List<RectPoint> to, int count)
		{
			while (to.Count < count && from.Count > 0) {
				var i = Random.Range(0, from.Count);
				to.Add(from[i]);
				from.RemoveAt(i);
			}
		}

		/// <summary>
		/// One rocket per target, the i-th starting at starts[i] (or the last start). The pieces
		/// hit are locked at launch and popped when their rocket arrives.
		/// </summary>
		public static Sequence LaunchRockets(List<RectPoint> targets, Vector3[] starts, AbstractToken source = null)
		{
			var core = M3Core.Instance;
			var seq = DOTween.Sequence();
			for (var i = 0; i < targets.Count; i++) {
				var point = targets[i];
				var start = starts[Mathf.Min(i, starts.Length - 1)];
				var end = core.map[point];
				start.z = -6f;
				end.z = -6f;
				var victims = core.Lock(core.GetBombReadyTokensByPoints(new[] {point}), "SmartRocket");
				var rocket = core.Pool.Spawn(SmartRocketPackMechanicNode.Instance.OneRocket.transform);
				var flight = rocket.GetComponent<OneColoredRocket>().Fly(start, end, FlightDuration);
				flight.OnComplete(() => {
					core.Pool.Despawn(rocket);
					var hit = source ?? victims.FirstOrDefault();
					core.PopTokens(new M3Core.PopContext {
						points = new OrderedSet<RectPoint> {point},
						tokens = victims,
						bySmartRocket = hit != null,
						smartRocket = hit
					});
				});
				seq.Join(flight);
			}
			return seq;
		}
	}
}
