using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Token
{
	/// <summary>
	/// Base for the match bombs. A bomb pulses while it rests on the board; its blast area comes
	/// from SelectVictims. A locked bomb (made during a chain of blasts) is skipped by blasts until
	/// its own pop finishes.
	/// </summary>
	public abstract class AbstractBomb : AbstractToken
	{
		private Sequence _idleSeq;
		private Vector3? _spriteScale;

		public bool IsBombLocked { get; set; }

		public override bool IsBomb {
			get { return true; }
		}

		public override bool CanExplode {
			get { return true; }
		}

		public abstract override OrderedSet<RectPoint> SelectVictims();

		/// <summary>
		/// Resets the lock and restarts the idle pulse, so a bomb whose tweens were stopped for a
		/// flight pulses again once it is cleared.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			IsBombLocked = false;
			StopTweens();
			StartIdleTween();
		}

		private void StartIdleTween()
		{
			var tr = sprite.transform;
			if (_spriteScale == null) {
				_spriteScale = tr.localScale;
			}
			var scale = _spriteScale.Value;
			_idleSeq = DOTween.Sequence();
			_idleSeq.Append(tr.DOScale(new Vector3(scale.x * 1.08f, scale.y * 1.08f, scale.z), 0.6f).SetEase(Ease.OutSine));
			_idleSeq.Append(tr.DOScale(scale, 0.6f).SetEase(Ease.InSine));
			_idleSeq.SetLoops(-1);
		}

		/// <summary>
		/// Stops the idle pulse and puts the sprite back at its resting scale.
		/// </summary>
		public void StopTweens()
		{
			if (_idleSeq != null) {
				_idleSeq.Kill();
				_idleSeq = null;
			}
			if (_spriteScale != null) {
				sprite.transform.localScale = _spriteScale.Value;
			}
		}

		protected override void OnPop()
		{
			base.OnPop();
			StopTweens();
			ShowExplosionTween();
		}
	}
}
