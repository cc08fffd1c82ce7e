using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.Scripts.Utils;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using State;

namespace Assets.Scripts.View
{
    /// <summary>
    /// Binding keys of the out-of-lives popup: the time till the next free life and the button
    /// that refills all lives for coins.
    /// </summary>
    public class M3OutOfLivesView
    {
        public static object IsVisible;
        public static object Back;
        public static object Click;
        public static object Price;
        public static object Time;
    }

    /// <summary>
    /// Opened from the start view when no life is left: wait for the next free life, or refill all
    /// five for Constants.RestoreLivesPrice coins.
    /// </summary>
    [BindingValue("M3OutOfLivesView")]
    public class M3OutOfLivesViewHandler : MyViewHandler<M3OutOfLivesViewHandler>
    {
        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3OutOfLivesView.IsVisible; }
        }

        public override int ZOrder
        {
            get { return 3; }
        }

        public override bool OnBackButton()
        {
            Close();
            return true;
        }

        public override void Open()
        {
            base.Open();
            Constants.ShakeScale(1, gameObject.transform);
            binding.SetText(() => M3OutOfLivesView.Price, Constants.RestoreLivesPrice.ToString());
            UpdateTimeText();

            SetOnClick(() => M3OutOfLivesView.Back, () => OnBackButton());
            SetOnClick(() => M3OutOfLivesView.Click, () =>
            {
                save.TrySpendCoins(Constants.RestoreLivesPrice, () =>
                {
                    save.lives = 5;
                    StateHolder.Instance.SaveGame();
                    StateHolder.Instance.UpdateLocalNotification();
                    Constants.UpdateLivesCountInM3StartView();
                    Analytics.GATracker.Instance.LogEvent("In-Game Store", "Purchase", "RestoreLives", Constants.RestoreLivesPrice);
                    Close();
                });
            });
        }

        void Update()
        {
            if (IsVisible)
            {
                UpdateTimeText();
            }
        }

        /// <summary>
        /// The next life comes FreeLifeEverySeconds after the last one was spent.
        /// </summary>
        private void UpdateTimeText()
        {
            var seconds = (save.lastSpentLifeDate.AddSeconds(Constants.FreeLifeEverySeconds) - DateTime.UtcNow).TotalSeconds;
            binding.SetText(() => M3OutOfLivesView.Time, TimeFormat.Format(Math.Max(0, (int)seconds)));
        }

        public Sequence Close()
        {
            UnbindAll();
            return Constants.ShowCloseAnimation(new List<AnimationBundle>
            {
                new FadeInAnimationBundle {Transform = transform},
                new ScaleAnimationBundle {Transform = transform, Scale = .8f}
            }, () =>
            {
                base.Close();
            }, .45f);
        }
    }
}
