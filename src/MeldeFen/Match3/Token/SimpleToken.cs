/*
 * An ordinary coloured match token with a dirt mechanic and colour collection. If a matched group
 * holds any dirty token and is not popped by a bomb host or a pickaxe, its clean members are
 * marked with Dirt 1 and nothing is collected; otherwise the token's dirt is cleared on pop. A
 * clean token whose colour still has an unfinished CollectTokens target flies to that target and
 * counts toward it instead of playing the normal pop tween.
 */
using System;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Token
{
	public class SimpleToken : AbstractColorToken, ICollectableMechanic, ICanFit
	{

		public override bool CanAffectNeighbours
		{
			get
			{
				return true;
			}
		}

		private static int[] _spriteIds;

		protected override void UpdateSpriteColor()
		{
			var spriteId = GetSpriteId(sprite, _color);
			sprite.SetSprite(spriteId);
		}

		public static int GetSpriteId(tk2dBaseSprite sprite, TokenColor color)
		{
			// Sprite ids are looked up once, from the first sprite, and shared by all instances.
			// Colour values start at 1, so colour 1 reads index 0.
			if (_spriteIds == null)
			{
				_spriteIds = M3Core.Instance.Control.GetSpriteIds(sprite);
			}
			return _spriteIds[(int)color - 1];
		}

		public override void InitColor(TokenColor? tokenColor, bool forceLoadColor = false)
		{
			// Without loadColors or forceLoadColor, a given colour is ignored and a random one is
			// chosen.
			if ((Core.loadColors || forceLoadColor) && tokenColor.HasValue)
			{
				Color = tokenColor.Value;
			}
			else
			{
				Color = RandomColor();
			}
		}

		public override bool CanBeRemovedByThisPop
		{
			get
			{
				var dirt = this["Dirt"];
				// A token with Dirt 1 is removed by plain matches but not by bomb hosts or
				// pickaxes. A token with Dirt above 1 is never removable here.
				var removeByMarkedToken = dirt == 1 && !popContext.IsHostBomb() && !popContext.byPickaxe;
				var removeByCleanToken = dirt == 0;
				return (removeByCleanToken || removeByMarkedToken) && base.CanBeRemovedByThisPop;
			}
		}

		protected override void OnPop()
		{
			base.OnPop();

			// GetCollectableTarget sets this event on the same context, so a group that was just
			// marked keeps its new dirt instead of having it cleared.
			if (!popContext.events.Contains("dirtMarkedAllMatchedTokens"))
			{
				var dirt = this["Dirt"];

				if (dirt > 0)
				{
					this["Dirt"] = 0;
				}
			}
		}

		protected override PuzzleTargetInst GetCollectableTarget()
		{
			var dirt = popContext.tokens.Sum(token => token["Dirt"]);

			if (dirt > 0 && !popContext.IsHostBomb() && !popContext.byPickaxe)
			{
				foreach (var token in popContext.tokens)
				{
					if (token["Dirt"] == 0)
					{
						token["Dirt"] = 1;
					}
				}

				popContext.events.Add("dirtMarkedAllMatchedTokens");
				return null;
			}

		    if (this["Dirt"] > 0)
		        return null;

			// Picks the first CollectTokens target of this colour whose amount is still above the
			// collected count; for example, a target of 10 with 10 already collected is skipped.
			return Core.targets.FirstOrDefault(t => t.Type == PuzzleTargetType.CollectTokens && 
			                                        t.tokenColor == Color &&
			                                        t.amount > Core.PuzzleValues.GetValue(PuzzleTargetType.CollectTokens, Color));
		}

		protected override void DespawnOnPop(Transform tr, PuzzleTargetInst collectableTarget)
		{
			// A collected token is not despawned here, because the flight's OnKill despawns it.
			if (collectableTarget == null)
			{
				base.DespawnOnPop(tr, null);
			}
		}

		protected override void PlayPopTween(bool isCreatesBomb, Transform tr, float baseDuration, PuzzleTargetInst collectableTarget)
		{
			if (collectableTarget == null)
			{
				base.PlayPopTween(isCreatesBomb, tr, baseDuration, null);
			}
			else
			{
				RemoveFromModelByPop();

				Core.SoundController.Play(CellMechanicNode.Instance.SavedBlackieSound);
				Core.PuzzleValues.IncTarget(PuzzleTargetType.CollectTokens, Color);
				var seq = DOTween.Sequence();
				var start = Core.map[Point];
				// The token rises 30 units above its cell, then flies to the target over eight
				// cell durations.
				seq.Append(tr.DOLocalMove(start + new Vector3(0, 30, 0), Core.simulationDurationPerCell));
				var outTarget = Core.GetFlightTarget(PuzzleTargetType, Color);
				seq.Append(tr.DOMove(outTarget, Core.simulationDurationPerCell * 8f).SetEase(Ease.InQuad));
				seq.OnKill(() =>
			    {
			        Core.Pool.Despawn(tr);
			    });
			}
		}

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.CollectTokens; }
        }

        public bool FitWith(PuzzleTargetInst puzzleTarget)
        {
            return puzzleTarget.tokenColor == Color;
        }

        public void SetUpTarget(PuzzleTargetInst target)
        {
            target.tokenColor = Color;
        }
	}
}
