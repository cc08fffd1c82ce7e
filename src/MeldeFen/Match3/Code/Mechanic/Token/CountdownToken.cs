/*
 * Colour token with a move counter that drops by one each time it is activated, and it is queued
 * for activation after every completed move. The counter starts from the "newValue" entry
 * registered for its type name, is saved under "Counter", and can be edited with the shift keys.
 * When it reaches zero, every countdown token on the board explodes in turn and the puzzle is
 * marked failed.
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
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class CountdownToken : AbstractColorToken, IActivatableMechanic, ICollectableMechanic, IClampedCollectable
	{
		private const string MovesKey = "Counter";
		private const int InitValue = 10;
		private int _counter = InitValue;

		public tk2dTextMesh Text;

		public CountdownToken() { }

		public int Counter
		{
			get { return _counter; }
			set
			{
				_counter = value;
				UpdateCounter();
			}
		}

		public override void Init(M3Core m3CoreArg)
		{
			base.Init(m3CoreArg);
			// Registers defaults (tFreq 0, newValue 10) under the type name, then reads newValue
			// back as the starting counter.
			Singleton<M3Core>.Instance.AddJsonMechanic(GetType().Name, new Json.JsonMechanic { Values = new Dictionary<string, int> { { "tFreq", 0 }, { "newValue", InitValue } } });
			Counter = Singleton<M3Core>.Instance.Mechanics[GetType().Name].Values["newValue"];
		}

		private void OnEnable()
		{
			Singleton<M3Core>.Instance.MoveCompletedEvent += OnMoveCompleted;
		}

		private void OnDisable()
		{
			Singleton<M3Core>.Instance.MoveCompletedEvent -= OnMoveCompleted;
		}

		private void OnMoveCompleted(string arg)
		{
			// Every completed move queues this token for activation.
			Singleton<M3Core>.Instance.ReadyToActivateTokens.Add(this);
		}

		protected override void OnPop()
		{
			base.OnPop();

			if (!CanBeRemovedByThisPop)
				return;

			Core.PuzzleValues.IncTarget(PuzzleTargetType.CountdownTokens, TokenColor.All, 1);
			Core.SoundController.Play(StoneMechanicNode.Instance.StoneCrack);
			ShowDebrisTween(StoneMechanicNode.Instance.RockDebris);
		}

		protected override void UpdateSpriteColor()
		{
			int id = SimpleToken.GetSpriteId(sprite, _color);
			sprite.SetSprite(id);
			UpdateCounter();
		}

		public override void InitColor(TokenColor? tokenColor, bool forceLoadColor = false)
		{
			Color = (Core.loadColors || forceLoadColor) && tokenColor != null ? tokenColor.Value : AbstractColorToken.RandomColor();
		}

		public void Activate()
		{
			if (Core.PuzzleValues.IsFailed)
				return;

			Counter--;
			Core.SoundController.Play(CountdownMechanicNode.Instance.TimerTick);
			UpdateCounter();

			if (Counter <= 0)
			{
				// This token is moved to the front, then each token gets its blast and sound 0.3 s
				// apart. Three tokens give blasts at 0, 0.3 and 0.6 s and OnBombsBlow after 0.9 s.
				// SetFailed runs at once, so later Activate calls return early.
				Sequence seq = DOTween.Sequence();
				var explodingTokens = Core.tokens.Values.OfType<CountdownToken>().ToList();
				explodingTokens.Remove(this);
				explodingTokens.Insert(0, this);

				for (int i = 0; i < explodingTokens.Count; i++)
				{
					var token = explodingTokens[i];
					seq.AppendCallback(() =>
					{
						token.ShowBlowFx();
						Core.SoundController.Play(CellMechanicNode.Instance.Explosion);
					});
					seq.AppendInterval(0.3f);
				}

				seq.OnComplete(() => Core.UIController.OnBombsBlow());

				Core.PuzzleValues.SetFailed();
			}
		}

		protected override void LoadArgsImpl(JsonArgs args)
		{
			if (args == null || args.ints.IsEmpty())
				return;

			Counter = args.ints[MovesKey];
		}

		public override JsonArgs GetArgs()
		{
			var args = base.GetArgs();
			args.ints.Add(MovesKey, Counter);
			return args;
		}

		private void UpdateCounter()
		{
			Text.text = Counter.ToString();
		}

		public override void OnShiftPlus()
		{
			Counter++;
		}

		public override void OnShiftMinus()
		{
			// Lowering stops at 1 and caps at 99, while OnShiftPlus raises it with no bound.
			Counter = Mathf.Clamp(Counter - 1, 1, 99);
		}

		public PuzzleTargetType PuzzleTargetType
		{
			get { return PuzzleTargetType.CountdownTokens; }
		}

		public int[] GetClampRange()
		{
			// The minimum target count is the number of countdown tokens already on the board, and
			// there is no upper limit.
			return new[] { Core.tokens.Values.OfType<CountdownToken>().Count(), int.MaxValue };
		}
	}
}
