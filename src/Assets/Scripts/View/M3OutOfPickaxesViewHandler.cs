using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using DG.Tweening;

namespace Assets.Scripts.View
{
    /// <summary>
    /// Binding keys of the out-of-pickaxes popup: the price and amount of a pickaxe pack and its
    /// buy button.
    /// </summary>
    public class M3OutOfPickaxesView
    {
        public static object IsVisible;
        public static object Back;
        public static object Click;
        public static object Price;
        public static object Amount;
    }

    /// <summary>
    /// Opened by the board's pickaxe button when none is left: Constants.PickaxesAmount pickaxes
    /// for Constants.PickaxesPrice hints, with the hints counter shown meanwhile.
    /// </summary>
    [BindingValue("M3OutOfPickaxesView")]
    public class M3OutOfPickaxesViewHandler : MyViewHandler<M3OutOfPickaxesViewHandler>
    {
        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3OutOfPickaxesView.IsVisible; }
        }

        public override int ZOrder
        {
            get { return 2; }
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
            binding.SetText(() => M3OutOfPickaxesView.Price, Constants.PickaxesPrice.ToString());
            binding.SetText(() => M3OutOfPickaxesView.Amount, Constants.PickaxesAmount.ToString());

            Views.Get<BoardResourcesViewHandler>().Reset(450);
            Views.Get<BoardResourcesViewHandler>().Open(450, "IconMagnifyingGlass2", () => save.hints);

            SetOnClick(() => M3OutOfPickaxesView.Back, () => OnBackButton());
            SetOnClick(() => M3OutOfPickaxesView.Click, () =>
            {
                // TrySpendHints saves after this callback, so the new pickaxes are stored too.
                save.TrySpendHints(Constants.PickaxesPrice, () =>
                {
                    save.pickaxes += Constants.PickaxesAmount;
                    Views.Get<BoardResourcesViewHandler>().UpdateAmountText();
                    Views.Get<M3BoardViewHandler>().UpdatePickaxeCount();
                    Analytics.GATracker.Instance.LogEvent("In-Game Store", "Purchase", "Pickaxes_" + Constants.PickaxesAmount, Constants.PickaxesPrice);
                    Close();
                });
            });
        }

        public Sequence Close()
        {
            UnbindAll();
            Views.Get<BoardResourcesViewHandler>().Close(0);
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
