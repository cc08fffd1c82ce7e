/*
 * Implements a colored balloon token that moves up one row on each Activate and counts toward the
 * Butterfly target when popped. Activate swaps it with a free interactive token directly north. If
 * there is no token above and no visible cell above, it instead flies off screen, leaves the model
 * and fails the puzzle. When popped while a Butterfly target is still short, it leaves the model,
 * raises the target and flies to the target, despawning when that flight is killed; otherwise the
 * base pop tween and despawn run. Its color is randomized on Clear and saved under "color".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Core;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
    public class ButterflyToken : AbstractColorToken, IActivatableMechanic, ICollectableMechanic, IClampedCollectable, ICanUpdateTarget
    {
        public AudioClip Whoosh;

        protected override void UpdateSpriteColor()
        {
            // Sprite name is "Ballon_" followed by the color's enum name.
            sprite.SetSprite("Ballon_" + Color);
        }

        public override void Clear()
        {
            base.Clear();
            Color = RandomColor();
        }

        protected override void LoadArgsImpl(Assets.Scripts.Json.JsonArgs args)
        {
            // Without a "color" entry, the color chosen by Clear stays.
            if (args == null || args.ints.IsEmpty() || !args.ints.ContainsKey("color"))
            {
                return;
            }
            Color = (TokenColor) args.ints["color"];
        }

        public override Assets.Scripts.Json.JsonArgs GetArgs()
        {
            var args = base.GetArgs();
            args.ints.Add("color", (int)Color);
            return args;
        }

        public void Activate()
        {
            AbstractToken abstractToken;
            Singleton<M3Core>.Instance.tokens.TryGetValue(Point, out abstractToken);
            // Stops unless the model still holds this instance at its point.
            if (abstractToken == null || !abstractToken.Equals(this))
            {
                return;
            }

            var that = this;
            var tokenPoint = Point + RectPoint.North;
            Core.tokens.TryGetValue(tokenPoint, out abstractToken);
            // Moves up one row by swapping with the token to the north.
            if (abstractToken != null && abstractToken.IsInteractiveAndFree)
            {
                SimplySwap(that, abstractToken, Whoosh);
            }
            else if (abstractToken == null && HasNoCellsHereOrHigher(tokenPoint))
            {
                // Flies to a point 1000 right and 500 up at z -9; completion notifies the UI and
                // kill despawns the transform.
                var tr = transform;
                var target = tr.position;
                target.x += 1000;
                target.y += 500;
                target.z = -9;
                var flightTween = FlightTweens.DOBalloonPath(tr, target)
                    .OnComplete(() => Core.UIController.OnButterflyGone())
                    .OnKill(() => Core.Pool.Despawn(tr));
                // Removal from the model and puzzle failure happen at once, while the flight is
                // still playing.
                Core.RemoveTokenFromModel(Point);
                Core.PuzzleValues.SetFailed();
            }
        }

        /// <summary>
        /// Stops hint animation and hint waiting and kills both tokens' jumps, then swaps the
        /// tokens in the model before animating. onComplete, if given, runs when the swap tween
        /// completes. The duration, -1 by default, is passed to SwapTokensTween unchanged.
        /// </summary>
        public static Sequence SimplySwap(AbstractToken tokenA, AbstractToken tokenB, AudioClip Whoosh, Action onComplete = null, float duration = -1)
        {
            var core = Singleton<M3Core>.Instance;
            core.Control.StopHintAnimation();
            core.Control.StopWaitingForHint();
            tokenA.KillJump();
            tokenB.KillJump();
            if (Whoosh != null)
            {
                core.SoundController.Play(Whoosh, .5f);
            }
            core.SwapTokensInModel(tokenA, tokenB);
            var sequence = core.SwapTokensTween(tokenA, tokenB, new HashSet<AbstractToken>(), false,
                    null, null, duration)
                .OnComplete(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
            return sequence;
        }

        private bool HasNoCellsHereOrHigher(RectPoint rectPoint)
        {
            // Walks north from rectPoint up to Core.height - 1, and any visible cell gives false.
            // Example: starting at y 6 with height 9 checks rows 6, 7 and 8.
            while (rectPoint.Y < Core.height)
            {
                var cell = Core.Cells[rectPoint];
                if (cell.IsVisible)
                {
                    return false;
                }
                rectPoint += RectPoint.North;
            }

            return true;
        }

        protected override Assets.MeldeFen.Match3.PuzzleTargetInst GetCollectableTarget()
        {
            // Returns the first Butterfly target still above the collected count, or null once all
            // are met. Example: amount 5 with 5 collected gives null, so the token pops normally.
            var puzzleTargetInst = Core.targets.FirstOrDefault(t => t.Type == Assets.MeldeFen.Match3.PuzzleTargetType.Butterfly && t.amount > Core.PuzzleValues.GetValue(Assets.MeldeFen.Match3.PuzzleTargetType.Butterfly));
            return puzzleTargetInst;
        }

        protected override void DespawnOnPop(Transform tr, Assets.MeldeFen.Match3.PuzzleTargetInst collectableTarget)
        {
            // With a target, the flight's OnKill despawns the transform, so despawning is skipped
            // here.
            if (collectableTarget == null)
            {
                base.DespawnOnPop(tr, null);
            }
        }

        protected override void PlayPopTween(bool isCreatesBomb, Transform tr, float baseDuration, Assets.MeldeFen.Match3.PuzzleTargetInst collectableTarget)
        {
            if (collectableTarget == null)
            {
                base.PlayPopTween(isCreatesBomb, tr, baseDuration, null);
                return;
            }
            // Leaves the model and credits the target before the flight starts.
            RemoveFromModelByPop();
            Core.SoundController.Play(CellMechanicNode.Instance.SavedBlackieSound);
            Core.PuzzleValues.IncTarget(Assets.MeldeFen.Match3.PuzzleTargetType.Butterfly, TokenColor.All, 1);

            var target = Core.GetFlightTarget(PuzzleTargetType);
            var s = DOTween.Sequence();
            var flightTween = FlightTweens.DOBalloonPath(tr, target)
                .OnKill(() => Core.Pool.Despawn(tr));
            s.Append(flightTween);

            // Same scale pulse as BugsJarToken.GetScaleSeq, but on this token's sprite and reset
            // to one on kill.
            var scaleSeq = DG.Tweening.DOTween.Sequence();
            const float k = 1.5f;
            scaleSeq.Append(
                sprite.DOScale(new Vector3(k, k, 1), flightTween.Duration() / 2)
                    .SetEase(Ease.InFlash)
            );
            scaleSeq.Append(
                sprite.DOScale(Vector3.one, flightTween.Duration() / 2)
                    .SetEase(Ease.OutFlash)
            );
            scaleSeq.OnKill(() => sprite.scale = Vector3.one);
            s.Join(scaleSeq);
        }

        public PuzzleTargetType PuzzleTargetType => PuzzleTargetType.Butterfly;

        public int[] GetClampRange()
        {
            // Minimum is the number of butterfly tokens on the board; there is no upper limit.
            return new []{Singleton<M3Core>.Instance.tokens.Values.OfType<ButterflyToken>().Count(), int.MaxValue};
        }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, allowAddNew: true, allowRemove: true, canChangeCollectableNumber: CanChangeCollectableNumber);
        }

        public bool CanChangeCollectableNumber => true;
    }
}
