/*
 * Fixed, non-interactive token with a colour and a three-step timer. Each neighbouring pop while
 * it is free lowers the timer and lights a lamp. At zero the token is queued, and Activate turns
 * up to four tokens of other colours into its colour, flying the replacements out from its own
 * cell, then resets the timer. The colour is chosen with the shift keys and saved under
 * "dupColor".
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
	public class DuplicatorToken : AbstractToken, IActivatableMechanic
	{
		private const int TimerInitValue = 3;

		public tk2dTextMesh TimerText;
		public tk2dSprite TokenSprite;
		public tk2dSprite[] Lamps;

		private TokenColor _tokenColor = TokenColor.Orange;
		private int _timer = TimerInitValue;

		public DuplicatorToken() { }
		
		public override bool IsFixed
		{
			get { return true; }
		}

		public override bool IsInteractive
		{
			get { return false; }
		}

		public override void Clear()
		{
			base.Clear();

			_timer = TimerInitValue;
			_tokenColor = TokenColor.Orange;

			UpdateTextView();
			UpdateSprite();
		}

		public void ShiftColor(int shift)
		{
			_tokenColor = _tokenColor.ShiftColorBy(shift);
			UpdateSprite();
		}

		private void UpdateSprite()
		{
			TokenSprite.SetSprite(SimpleToken.GetSpriteId(TokenSprite, DuplicatorColor));
		}

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
			if (IsFree)
				set.Add(this);
		}

		protected override void OnPop()
		{
			_timer--;
			UpdateTextView();

			// The token is queued each time a pop leaves the timer at or below zero, and Activate
			// resets the timer to 3.
			if (_timer <= 0)
				Core.ReadyToActivateTokens.Add(this);
		}

		public void Activate()
		{
			LaunchTokens();

			_timer = TimerInitValue;
			UpdateTextView();
		}

		public override void OnShiftPlus()
		{
			ShiftColor(1);
			Core.UpdateColorWeights(false);
		}

		public override void OnShiftMinus()
		{
			ShiftColor(-1);
			Core.UpdateColorWeights(false);
		}

		private void LaunchTokens()
		{
			// Only free, non-moving SimpleTokens of another colour qualify, and at most four are
			// picked at random. With two candidates, both are taken.
			var tokens = Core.tokens.Values.Where(t => t.IsFree && 
			                                           !t.IsMoving && 
			                                           t is SimpleToken && 
			                                           !(t.Color == DuplicatorColor)).ToList();

			int fallDownCount = Mathf.Clamp(4, 0, tokens.Count);
			tokens.Shuffle();

			var selectedTokens = new HashSet<AbstractToken>();

			for (int i = 0; i < fallDownCount; i++)
			{
				selectedTokens.Add(tokens[i]);
			}

			ShowAppearenceFx();
			Core.SoundController.Play(DuplicatorMechanicNode.Instance.DuplicatorSound);

			foreach (var token in selectedTokens)
			{
				var startPt = Point; // this Token
				var endPt = token.Point;

				token.ShopPopFx(); 
				// The old token leaves the model, and a SimpleToken of the duplicator colour is
				// added at its point, starting from the duplicator's position at z -5.
				Core.RemoveTokenFromModel(endPt);

				var newToken = Core.AddByPoint(endPt, Singleton<M3Prefabs>.Instance.GetTokenByName("SimpleToken"), DuplicatorColor) as SimpleToken;
				newToken.SimplySetColor(DuplicatorColor);
				var tr = newToken.transform;

				var pos = Core.map[startPt];
				pos.z = -5;
				tr.position = pos;

				Core.MarkAsMoving(newToken, "NewToken here");

				var seq = DOTween.Sequence();
				seq.SetDelay(0.1f);
				// Flight time grows with distance: two cells away gives 0.3 + 0.15 × 2 = 0.6 s,
				// after a 0.1 s delay.
				seq.Append(tr.DOMove(Core.map[newToken.Point], 0.3f + 0.15f * startPt.DistanceFrom(endPt))
								  .SetEase(Ease.InQuad)
								  .OnComplete(() => Core.SoundController.Play(CellMechanicNode.Instance.TokenFall))
								  .OnKill(() =>
									  {
										  // This runs when the tween is killed, which by default
										  // happens right after it completes. The old token is
										  // despawned, the moving mark cleared, the new token
										  // queued for a pop attempt, and its column marked to
										  // fall.
										  Core.Pool.Despawn(token.transform);
										  Core.ClearMovingMark(newToken, "NewToken here");
										  Core.GoingToPopAttempt.Add(newToken);
										  Core.Gravity.TEST_MarkedForFallDown[newToken.Point.X] = true;
									  }));
			}
		}

		private void UpdateTextView()
		{
			TimerText.text = _timer.ToString();

			for (int i = 0; i < Lamps.Length; i++)
			{
				// A lamp shows once the timer is low enough. With three lamps and timer 2, only
				// lamp 0 is active; at 0, all are active.
				Lamps[i].gameObject.SetActive(i < Lamps.Length - _timer);
			}
		}

		public override bool CanBeRemovedByThisPop
		{
			get { return false; }
		}

		public TokenColor DuplicatorColor
		{
			get { return _tokenColor; }
		}

		protected override void LoadArgsImpl(JsonArgs args)
		{
			// If "dupColor" is missing, the current colour is kept.
			if (args == null || !args.ints.ContainsKey("dupColor"))
				return;

			_tokenColor = (TokenColor)args.ints["dupColor"];
			UpdateSprite();
		}

		public override JsonArgs GetArgs()
		{
			var args = base.GetArgs();
			args.ints.Add("dupColor", (int)_tokenColor);
			return args;
		}
	}
}
