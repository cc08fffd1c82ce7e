/*
 * Prompt that offers one more walkthrough step in exchange for a hint. The Click button hands
 * TrySpendHints a callback that closes the prompt, adds one step to the level's counter and
 * highlights it. Close clears the input controller's showingSolution flag and shrinks the panel
 * before the base close.
 */
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using Gamelogic.Extensions;
using System.Linq.Expressions;
using UnityEngine;

namespace Assets.Scripts.View
{
    public class OneMoreView
    {
        public static object IsVisible;
        public static object Click;
        public static object Back;
    }

    [BindingValue("OneMoreView")]
    public class OneMoreViewHandler : MyViewHandler<OneMoreViewHandler>
    {
        protected override Expression<System.Func<object>> propertyExpression
        {
            get
            {
                return () => OneMoreView.IsVisible;
            }
        }

        public override bool OnBackButton()
        {
            Close();
            return true;
        }

        public override int ZOrder
        {
            get { return 1; }
        }

        public override void Open()
        {
            base.Open();

            Constants.ShakeScale(1, this.gameObject.transform);
            binding.SetOnClick(() => OneMoreView.Back, Close);
            binding.SetOnClick(() => OneMoreView.Click, () =>
            {
                save.TrySpendHints(1, () =>
                {
                    Close();
                    AddOneWalkthroughStep();
                    ShowWalkthrough();
                });
            });
        }

        public override void Close()
        {
            // Unity reports a destroyed object as null, so a close after the view is gone does
            // nothing.
            if (this.gameObject == null)
            {
                return;
            }
            Singleton<InputController>.Instance.showingSolution = false;

            // Shrinks to 0.1 over 0.3 s before base.Close hides the panel.
            this.gameObject.transform.DOScale(new Vector3(.1f, .1f, 1), .3f).OnComplete(() =>
            {
                base.Close();
            });
        }
    }
}
