/*
 * Shows a popup for buying a booster with hints. Open(key) closes the start view, puts the booster
 * prefab under Pivot, shows the price and wires the Back and buy buttons. A hint spend through
 * TrySpendHints adds the booster amount to the save and persists it. Close unbinds the buttons,
 * hides the hints counter, reopens the start view and plays a fade and scale-down before the base
 * close runs.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.Handler;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using State;
using UnityEngine;


namespace View.M3
{
    public class M3BoosterPurchaseView
    {
        public static object IsVisible;
        public static object Click;
        public static object Back;
        public static object Price;
        public static object Amount;
    }

    public class M3BoosterPurchaseViewHandler : MyViewHandler<M3BoosterPurchaseViewHandler>
    {
        public Transform Pivot;

        protected override Expression<Func<object>> propertyExpression => () => M3BoosterPurchaseView.IsVisible;

        public override bool OnBackButton()
        {
            Close();
            return true;
        }

        public override int ZOrder
        {
            get { return 2; }
        }

        public void Open(string key)
        {
            base.Open();
            Constants.ShakeScale(1, gameObject.transform);
            Views.Get<M3StartViewHandler>()
                .Close();

            // The key must exist in Constants.BoosterValues, because the dictionary indexer throws
            // on a missing key.
            var values = Constants.BoosterValues[key];

            var prefab = Instantiate(AbstractMechanicNode<CellMechanicNode>.Instance.GetBoosterByKey(key));

            // Old previews are removed so that only the current booster shows under Pivot.
            Pivot.DestroyChildren();
            prefab.SetParent(Pivot);
            prefab.ResetLocalPosition();
            prefab.ResetScale();

            binding.SetText(() => M3BoosterPurchaseView.Price, values.Price.ToString());

            SetOnClick(() => M3BoosterPurchaseView.Back, () =>
            {
                OnBackButton();
            });

            SetOnClick(() => M3BoosterPurchaseView.Click, () =>
            {
                // The purchase steps below run inside TrySpendHints' callback.
                save.TrySpendHints(values.Price, () =>
                {
                    Views.Get<BoardResourcesViewHandler>().UpdateAmountText(() => save.hints);

                    Close();

                    // A missing entry is created first, because += on an absent dictionary key
                    // would throw; e.g. buying 3 of a new booster stores 3.
                    if (!save.Boosters.ContainsKey(key))
                    {
                        save.Boosters[key] = 0;
                    }
                    save.Boosters[key] += values.Amount;
                    AbstractLazySingleton<StateHolder>.Instance.SaveGame();

                    Views.Get<M3StartViewHandler>().UpdateBoosters();

                    Analytics.GATracker.Instance.LogEvent("In-Game Store", "Purchase", key + "_" + values.Amount, values.Price);
                });
            });

            Views.Get<BoardResourcesViewHandler>().Reset(450);
            Views.Get<BoardResourcesViewHandler>().Open(450, "IconMagnifyingGlass2", () => save.hints);


        }

        /// <summary>
        /// Returns the closing animation; base.Close runs only when the 0.45 s fade and scale
        /// finish.
        /// </summary>
        private DG.Tweening.Sequence Close()
        {
            UnbindAll();
            Views.Get<BoardResourcesViewHandler>().Close(0);

            Views.Get<M3StartViewHandler>().Open();

            var list = new List<AnimationBundle>
            {
                new FadeInAnimationBundle {Transform = transform},
                new ScaleAnimationBundle {Transform = transform, Scale = .8f}
            };

            return Constants.ShowCloseAnimation(list, () => { base.Close(); }, .45f);
        }
    }
}
