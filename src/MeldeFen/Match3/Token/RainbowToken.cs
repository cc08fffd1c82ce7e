using Assets.MeldeFen.Match3;
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Token
{
	/// <summary>
	/// Rainbow bonus. Swapped with a coloured piece it removes every piece of that colour; two
	/// rainbows swapped together clear the whole board. It never matches by colour.
	/// </summary>
	public class RainbowToken : AbstractToken
	{
		public override TokenColor Color {
			get { return TokenColor.Rainbow; }
			set { }
		}

		public override bool IsBomb {
			get { return true; }
		}

		public override bool IsRainbow {
			get { return true; }
		}

		/// <summary>
		/// An interactive piece of a playable colour can launch a rainbow; bombs cannot.
		/// </summary>
		public static bool CanMatchWith(AbstractToken other)
		{
			return other != null && !other.IsBomb && other.IsInteractive && AbstractColorToken.ColorList.Contains(other.Color);
		}

		/// <summary>
		/// The rainbow first, then the piece it was swapped with, then every other resting piece of
		/// that piece's colour. Null when the other piece cannot launch the rainbow.
		/// </summary>
		public List<AbstractToken> SelectRainbowVictims(AbstractToken other)
		{
			if (!CanMatchWith(other)) {
				return null;
			}
			var victims = new List<AbstractToken> {this, other};
			victims.AddRange(Core.tokens.Values.Where(t => t != this && t != other && !t.IsMoving && t.Color == other.Color));
			return victims;
		}

		/// <summary>
		/// Every cell of the board, nearest to the rainbow first.
		/// </summary>
		public OrderedSet<RectPoint> SelectDoubleRainbowVictims()
		{
			var victims = new OrderedSet<RectPoint>();
			victims.AddRange(Core.Cells.Keys.OrderBy(p => p.DistanceFrom(Point)));
			return victims;
		}

		/// <summary>
		/// A ray flies from the rainbow to each victim; the pops follow when the rays arrive.
		/// </summary>
		public Sequence LaunchWithRays(HashSet<AbstractToken> victims)
		{
			var node = AbstractMechanicNode<ClassicM3MechanicNode>.Instance;
			var seq = DOTween.Sequence();
			Core.SoundController.Play(node.RainbowFxSound);
			var rays = new List<Transform>();
			var start = Core.map[Point];
			start.z = -6f;
			var i = 0;
			foreach (var victim in victims) {
				if (victim == this) {
					continue;
				}
				var ray = Core.Pool.Spawn(node.RayPoint);
				ray.localPosition = start;
				rays.Add(ray);
				var end = Core.map[victim.Point];
				end.z = -6f;
				seq.Insert(i++ * 0.03f, ray.DOLocalMove(end, 0.3f).SetEase(Ease.OutQuad));
			}
			seq.OnKill(() => {
				foreach (var ray in rays) {
					Core.Pool.Despawn(ray);
				}
			});
			return seq;
		}
	}
}
