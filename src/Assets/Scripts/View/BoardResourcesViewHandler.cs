using System;
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.Scripts.View
{
    /// <summary>
    /// Binding keys of the resource counters shown over the match-three board: Panel is the
    /// counter (Icon and Amount) that slides in from above, Hints the separate hints counter.
    /// </summary>
    public class BoardResourcesView
    {
        public static object IsVisible;
        public static object Panel;
        public static object Icon;
        public static object Amount;
        public static object Hints;
    }

    [BindingValue("BoardResourcesView")]
    public class BoardResourcesViewHandler : MyViewHandler<BoardResourcesViewHandler>
    {
        /// <summary>
        /// How far above its open position the panel waits while closed.
        /// </summary>
        private const float SlideOffset = 300f;

        public Transform HintsTarget;
        public Transform M3CoinsTarget;
        public tk2dTextMesh HintsText;

        private Func<int> _amount = () => 0;
        private float _openY;
        private Sequence _panelSequence;
        private Sequence _hintsSequence;

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => BoardResourcesView.IsVisible; }
        }

        /// <summary>
        /// Below every other view, so that it never takes the back key from them.
        /// </summary>
        public override int ZOrder
        {
            get { return -1; }
        }

        private Transform Panel
        {
            get { return binding.Transform(() => BoardResourcesView.Panel); }
        }

        /// <summary>
        /// Shows the counter with icon and the current amount, sliding it down to local height y
        /// from wherever it is; a pending close is cancelled.
        /// </summary>
        public void Open(int y, string icon, Func<int> amount)
        {
            if (!IsVisible)
            {
                base.Open();
            }
            _amount = amount;
            _openY = y;
            binding.SetSprite(() => BoardResourcesView.Icon, icon);
            UpdateAmountText();

            _panelSequence.Kill();
            if (!binding.GameObject(() => BoardResourcesView.Panel).activeSelf)
            {
                Panel.SetLocalY(y + SlideOffset);
                binding.SetVisible(() => BoardResourcesView.Panel, true);
            }
            _panelSequence = DOTween.Sequence().Append(Panel.DOLocalMoveY(y, .3f).SetEase(Ease.OutCubic));
        }

        /// <summary>
        /// The counter finishes sliding in, stays delay seconds, then slides back up and hides.
        /// </summary>
        public void Close(int delay)
        {
            _panelSequence.Kill();
            var panel = Panel;
            _panelSequence = DOTween.Sequence()
                .Append(panel.DOLocalMoveY(_openY, .3f).SetEase(Ease.OutCubic))
                .AppendInterval(delay)
                .Append(panel.DOLocalMoveY(_openY + SlideOffset, .3f).SetEase(Ease.InCubic))
                .AppendCallback(() =>
                {
                    binding.SetVisible(() => BoardResourcesView.Panel, false);
                    CloseIfIdle();
                });
        }

        /// <summary>
        /// Stops every animation and puts the counter back above y, hidden, ready for Open.
        /// </summary>
        public void Reset(int y)
        {
            _panelSequence.Kill();
            Panel.SetLocalY(y + SlideOffset);
            binding.SetVisible(() => BoardResourcesView.Panel, false);
        }

        /// <summary>
        /// Hides both counters at once, cancelling their animations.
        /// </summary>
        public void Clear()
        {
            _panelSequence.Kill();
            _hintsSequence.Kill();
            binding.SetVisible(() => BoardResourcesView.Panel, false);
            binding.SetVisible(() => BoardResourcesView.Hints, false);
            Close();
        }

        public void ShowHints()
        {
            if (!IsVisible)
            {
                base.Open();
            }
            _hintsSequence.Kill();
            HintsText.text = save.hints.ToString();
            binding.SetVisible(() => BoardResourcesView.Hints, true);
            Constants.ShakeScale(1, HintsText.transform);
        }

        public void CloseHints(int delay)
        {
            _hintsSequence.Kill();
            _hintsSequence = DOTween.Sequence()
                .AppendInterval(delay)
                .AppendCallback(() =>
                {
                    binding.SetVisible(() => BoardResourcesView.Hints, false);
                    CloseIfIdle();
                });
        }

        private void CloseIfIdle()
        {
            if (!binding.GameObject(() => BoardResourcesView.Panel).activeSelf && !binding.GameObject(() => BoardResourcesView.Hints).activeSelf)
            {
                Close();
            }
        }

        public void UpdateAmountText()
        {
            binding.SetText(() => BoardResourcesView.Amount, _amount().ToString());
        }

        public void UpdateAmountText(Func<int> amount)
        {
            _amount = amount;
            UpdateAmountText();
        }
    }
}
