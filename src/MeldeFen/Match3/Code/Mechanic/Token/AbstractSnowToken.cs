using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	/// <summary>
	/// A piece covered by snow layers (its "Snow" mechanic); neighbour pops break one layer each.
	/// It may hold a blackie, which is saved, counting toward the Blackies goal, when the last
	/// layer breaks.
	/// </summary>
	public abstract class AbstractSnowToken : AbstractToken
	{
		private const string BlackieFlag = "blackie";

		public bool HasBlackie { get; set; }

		/// <summary>
		/// Whether the piece stays on the board, changed, when its last snow layer breaks. A piece
		/// that cannot change breaks together with its last layer.
		/// </summary>
		protected virtual bool CanChange {
			get { return false; }
		}

		public override bool CanBeRemovedByThisPop {
			get { return base.CanBeRemovedByThisPop || !CanChange && this["Snow"] == 1; }
		}

		public override void Clear()
		{
			base.Clear();
			HasBlackie = false;
		}

		/// <summary>
		/// Redraws the snow, whose look depends on whether a blackie is inside.
		/// </summary>
		public void UpdateSnowView()
		{
			if (ContainsMechanic("Snow")) {
				GetMechanic<SnowIntMechanic>("Snow").UpdateSnowView();
			}
		}

		/// <summary>
		/// Runs once the mechanics let the pop through, that is when no snow is left.
		/// </summary>
		protected override void OnPop()
		{
			base.OnPop();
			if (!HasBlackie) {
				return;
			}
			HasBlackie = false;
			Core.SoundController.Play(CellMechanicNode.Instance.SavedBlackieSound);
			Core.PuzzleValues.IncTarget(PuzzleTargetType.Blackies, TokenColor.All, 1);

			var blackie = Core.Pool.Spawn(SnowMechanicNode.Instance.ItemInSnow);
			var pos = Core.map[Point];
			pos.z = -5f;
			blackie.localPosition = pos;
			var seq = DOTween.Sequence();
			seq.Append(blackie.DOLocalMove(pos + Vector3.up * 150, 0.5f));
			seq.Append(blackie.DOMove(Core.GetFlightTarget(PuzzleTargetType.Blackies), 1f).SetEase(Ease.InQuad));
			seq.OnKill(() => Core.Pool.Despawn(blackie));
		}

		protected override void LoadArgsImpl(JsonArgs args)
		{
			bool hasBlackie;
			HasBlackie = args.flags.TryGetValue(BlackieFlag, out hasBlackie) && hasBlackie;
			UpdateSnowView();
		}

		public override JsonArgs GetArgs()
		{
			var args = base.GetArgs();
			if (HasBlackie) {
				args.flags[BlackieFlag] = true;
			}
			return args;
		}
	}
}
