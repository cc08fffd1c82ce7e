using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Core
{
	/// <summary>
	/// A nut that neighbour pops and blasts crack, one hit at a time. After Max hits it breaks, and
	/// its kernel flies to the nut's goal. Nuts[i] is the look after i hits.
	/// </summary>
	public abstract class AbstractNutToken : AbstractToken, ICollectableMechanic
	{
		private const string NutPart = "nut";
		private int _hits;

		protected abstract Transform[] Nuts { get; }
		protected abstract Transform Nut { get; }
		protected abstract AudioClip NutCrackSound { get; }
		protected abstract int Max { get; }
		public abstract PuzzleTargetType PuzzleTargetType { get; }

		public override bool IsInteractive {
			get { return false; }
		}

		/// <summary>
		/// Only the last hit removes the nut.
		/// </summary>
		public override bool CanBeRemovedByThisPop {
			get { return base.CanBeRemovedByThisPop && _hits >= Max - 1; }
		}

		public override void Clear()
		{
			base.Clear();
			_hits = 0;
			UpdateNutView();
		}

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
			if (IsFree) {
				set.Add(this);
			}
		}

		protected override void OnPop()
		{
			base.OnPop();
			_hits++;
			Core.SoundController.Play(NutCrackSound);
			if (_hits < Max) {
				UpdateNutView();
				return;
			}

			Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All, 1);
			var kernel = Core.Pool.Spawn(Nut);
			var pos = Core.map[Point];
			pos.z = -5f;
			kernel.localPosition = pos;
			var seq = DOTween.Sequence();
			seq.Append(kernel.DOLocalMove(pos + Vector3.up * 100, 0.4f));
			seq.Append(kernel.DOMove(Core.GetFlightTarget(PuzzleTargetType), 1f).SetEase(Ease.InQuad));
			seq.OnKill(() => Core.Pool.Despawn(kernel));
		}

		private void UpdateNutView()
		{
			if (parts.ContainsKey(NutPart)) {
				DespawnPartNow(parts[NutPart]);
				parts.Remove(NutPart);
			}
			var nuts = Nuts;
			if (nuts == null || nuts.Length == 0) {
				return;
			}
			var part = Core.Pool.Spawn(nuts[Mathf.Min(_hits, nuts.Length - 1)]);
			part.parent = transform;
			part.localPosition = new Vector3(0, 0, -0.2f);
			parts.Add(NutPart, part);
		}
	}
}
