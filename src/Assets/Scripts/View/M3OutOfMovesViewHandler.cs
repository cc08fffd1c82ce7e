using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.MeldeFen.Match3;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using State;
using UnityEngine;
using View.M3.Items;

namespace Assets.Scripts.View
{
    /// <summary>
    /// Binding keys of the out-of-moves popup: the price of more moves and the continue and give
    /// up buttons.
    /// </summary>
    public class M3OutOfMovesView
    {
        public static object IsVisible;
        public static object Back;
        public static object Continue;
        public static object Exit;
        public static object Price;
    }

    /// <summary>
    /// Shown when a level runs out of moves (or time): the targets reached so far, and the offer to
    /// buy more moves with coins. Each purchase in one game costs the next of
    /// Constants.AddMovesPrices.
    /// </summary>
    [BindingValue("M3OutOfMovesView")]
    public class M3OutOfMovesViewHandler : MyViewHandler<M3OutOfMovesViewHandler>
    {
        private const int ExtraMoves = 5;
        private const int ExtraSeconds = 15;

        public TargetItemsController TargetItems;

        /// <summary>
        /// Raised by the give-up button instead of exiting, so a listener (the crown challenge)
        /// may warn first; it calls Exit itself. With no listener the button exits at once.
        /// </summary>
        public event Action ExitEvent;
        public event Action ContinueEvent;

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3OutOfMovesView.IsVisible; }
        }

        public override int ZOrder
        {
            get { return 2; }
        }

        public override bool OnBackButton()
        {
            GiveUp();
            return true;
        }

        /// <summary>
        /// Bought extra moves so far in this game count as the board's attempts; the last price
        /// repeats once the list is used up.
        /// </summary>
        private static int Price
        {
            get
            {
                var attempt = Views.Get<M3BoardViewHandler>().Attempt;
                return Constants.AddMovesPrices[Mathf.Clamp(attempt, 0, Constants.AddMovesPrices.Length - 1)];
            }
        }

        public override void Open()
        {
            base.Open();
            Constants.ShakeScale(1, gameObject.transform);

            TargetItems.Clear();
            foreach (PuzzleTarget target in M3Core.Instance.Puzzle.targets)
            {
                TargetItems.AddOne().Init(PuzzleTargetInst.GetByJson(target), TargetItemController.TargetItemType.OutOfMoves);
            }

            binding.SetText(() => M3OutOfMovesView.Price, Price.ToString());
            Views.Get<BoardResourcesViewHandler>().Reset(450);
            Views.Get<BoardResourcesViewHandler>().Open(450, "IconGold", () => save.coins);

            SetOnClick(() => M3OutOfMovesView.Back, GiveUp);
            SetOnClick(() => M3OutOfMovesView.Exit, GiveUp);
            SetOnClick(() => M3OutOfMovesView.Continue, () =>
            {
                var price = Price;
                save.TrySpendCoins(price, () =>
                {
                    Views.Get<M3BoardViewHandler>().Attempt++;
                    StateHolder.Instance.SaveGame();
                    Views.Get<BoardResourcesViewHandler>().UpdateAmountText();
                    AddMoves();
                    Analytics.GATracker.Instance.LogEvent("In-Game Store", "Purchase", "AddMoves", price);

                    Close();
                    if (ContinueEvent != null)
                    {
                        ContinueEvent();
                    }
                });
            });
        }

        private void GiveUp()
        {
            if (ExitEvent != null)
            {
                ExitEvent();
                return;
            }
            Exit();
        }

        /// <summary>
        /// Gives the level up: the popup closes and the try-again view opens.
        /// </summary>
        public void Exit()
        {
            Close().OnComplete(Views.Get<M3TryAgainViewHandler>().Open);
        }

        /// <summary>
        /// Timed levels get more seconds, the others more moves; either way the popup may show
        /// again when they run out.
        /// </summary>
        private static void AddMoves()
        {
            var core = M3Core.Instance;
            if (core.maxTime > 0)
            {
                core.maxTime += ExtraSeconds;
                core.CanShowOutOfMovesView = true;
                core.UIController.UpdateTimeView();
            }
            else
            {
                core.maxSteps += ExtraMoves;
                core.UpdateStepsView();
            }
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
