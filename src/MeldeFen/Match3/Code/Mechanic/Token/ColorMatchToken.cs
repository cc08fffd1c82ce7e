/*
 * Fixed, non-interactive target token with four colour slots, one petal sprite each. A free token
 * records the neighbour that pops beside it, and OnPop then turns the slots of that neighbour's
 * colour into TokenColor.All, or turns one slot neutral on a bomb pop with no neighbour. When
 * three slots are neutral and the pop can finish the fourth, the token is removed and flown to the
 * ColorMatch target.
 */
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class ColorMatchToken : AbstractToken, ICollectableMechanic, ICanUpdateTarget
	{
		/// <summary>
		/// Set by OnNeighbourPop and read by OnPop and IsAlmostFilled. OnPop resets it to null, so
		/// a later bomb pop takes the other branch.
		/// </summary>
		private AbstractToken _token;
		private TokenColor[] _colors;

		public tk2dSprite[] Sprites;

		public ColorMatchToken() { }
		
		public PuzzleTargetType PuzzleTargetType
		{
			get { return PuzzleTargetType.ColorMatch; }
		}

		public override bool IsFixed
		{
			get { return true; }
		}

		public override bool IsInteractive
		{
			get { return false; }
		}

		/// <summary>
		/// Sprites[i] shows slot i, and a neutral slot shows "PetalNeutral". _colors needs at least
		/// Sprites.Length entries.
		/// </summary>
		private void UpdateSprites()
		{
			for (int i = 0; i < Sprites.Length; i++)
			{
				var s = Sprites[i];
				var c = _colors[i];

				if (c != TokenColor.All)
				{
					s.SetSprite("Petal_" + c);
				}
				else
				{
					s.SetSprite("PetalNeutral");
				}
			}

			sprite = Sprites[0];
		}

		protected override void OnNeighbourPop(AbstractToken token,
		                                       System.Collections.Generic.HashSet<AbstractToken> set)
		{
			if (!IsFree)
				return;

			_token = token;
			set.Add(this);
		}

		protected override void OnPop()
		{
			if (_token != null)
			{
				for (int i = 0; i < _colors.Length; i++)
				{
					var c = _colors[i];

					if (c == _token.Color)
					{
						_colors[i] = TokenColor.All;
						UpdateSprites();
					}
				}

				_token = null;
			}
			else if (popContext.IsHostBomb())
			{
				for (int i = 0; i < _colors.Length; i++)
				{
					var c = _colors[i];

					if (c != TokenColor.All)
					{
						_colors[i] = TokenColor.All;
						UpdateSprites();
						break;
					}
				}
			}
		}


		protected override void PlayPopTween(bool isCreatesBomb, Transform tr, float baseDuration,
		                                     PuzzleTargetInst collectableTarget)
		{
			Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All, 1);
			RemoveFromModelByPop();

			Core.SoundController
				.Play(CellMechanicNode.Instance.SavedBlackieSound);

			// The tilt is reset to 0 on completion, before the transform goes back to the pool, so
			// a reused instance starts upright.
			sprite.transform.SetLocalRotationZ(-70);

			FlightTweens
				.DOSimpleBezierPath(tr, 
				                    Core.GetFlightTarget(PuzzleTargetType, TokenColor.All), 
				                    true,
				                    1.5f)
				.setOnComplete(() =>
				{
					sprite.transform.SetLocalRotationZ(0);
					Core.Pool.Despawn(tr);
				});
		}

		public override bool CanBeRemovedByThisPop
		{
			get { return IsAlmostFilled; }
		}

		private bool IsAlmostFilled
		{
			get
			{
				// Needs exactly three neutral slots, plus either a neighbour colour still present
				// in a slot or a host bomb. For example, [All, All, All, X] with a neighbour of
				// colour X gives true.
				var c = _colors.Count(color => color == TokenColor.All);

				if (c != 3)
					return false;

				if (c >= 4)
					return true;

				var result = _token != null && _colors.Any(color => color == _token.Color);

				return result || popContext.IsHostBomb();
			}
		}

		public override void Clear()
		{
			base.Clear();

			if (Core.colors < 4)
			{
				Debug.LogError("The number of colors is less than 4!");
				return;
			}

			// With Core.colors = 6, the first six colours are shuffled, four are taken, and their
			// order is shuffled again.
			var allColors = AbstractColorToken.ColorList.Take(Core.colors).ToArray();
			allColors.Shuffle();

			_colors = allColors.Take(4).ToArray();
			_colors.Shuffle();

			UpdateSprites();
		}

		public void UpdateTarget()
		{
			M3EditorUtils.UpdateTarget(PuzzleTargetType, true, true);
		}

		public bool CanChangeCollectableNumber
		{
			get { return false; }
		}
	}
}
