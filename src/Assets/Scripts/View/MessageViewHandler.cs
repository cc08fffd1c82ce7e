/*
 * Message dialog with one or two buttons. Every Open overload funnels into
 * Open(MessageViewParams). While the dialog is on screen, new requests are pushed onto a stack and
 * shown one by one after each close, newest first. Button actions run at most once because each is
 * nulled after use, and back-closing can fire them through the DoButton flags.
 */
using Assets.Scripts.View.Attribute;
using System.Collections.Generic;
using System.Linq.Expressions;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.View
{
    /// <summary>
    /// These static fields serve only as keys inside binding expressions; their values are not read
    /// here.
    /// </summary>
    public class MessageView
    {
        public static object IsVisible;
        public static object Click;
        public static object ClickText;
        public static object Click1;
        public static object Click1Text;
        public static object Back;
        public static object Text;
        public static object HasPriceText;
        public static object HasTextAndPrice;
        public static object ClickColor;
        public static object Has2Buttons;
        public static object PriceIconSprite;
    }

    /// <summary>
    /// Settings for one button; the second button uses only its text and action.
    /// </summary>
    public class ButtonValues
    {
        public string text = "OK";
        public System.Action action = () => { };
        public Color color = Color.white;
        public bool hasPriceText;
        public string priceIconSprite = "IconMagnifyingGlass";
        public float priceIconScale = 1;
    }

    public class MessageViewParams
    {
        public string Text;
        public bool HasTextAndPrice;
        public ButtonValues[] Values;
        public bool DoButton1OnClose;
        public bool DoButton2OnClose;
    }

    [BindingValue("MessageView")]
    public class MessageViewHandler : MyViewHandler<MessageViewHandler>
    {
        private MessageViewParams _params;
        /// <summary>
        /// Requests that arrived while the dialog was open; popped in Close's completion callback,
        /// so the newest waiting message shows next.
        /// </summary>
        private Stack<MessageViewParams> _stack = new Stack<MessageViewParams>();

        protected override Expression<System.Func<object>> propertyExpression
        {
            get
            {
                return () => MessageView.IsVisible;
            }
        }

        public override bool OnBackButton()
        {
            Close(true);
            return true;
        }

        public override int ZOrder
        {
            get { return 2; }
        }

        public void Open(string text, System.Action action = null, bool hasPriceText = false, bool hasTextAndPrice = false)
        {
            // Wraps the single-button case; a null action is allowed because clicks check for
            // null.
            Open(text, hasTextAndPrice, new ButtonValues[]
            {
                new ButtonValues
                {
                    hasPriceText = hasPriceText,
                    action = action,
                    color = Color.white,
                    text = "OK"
                }
            });
        }

        public void Open(string text, bool hasTextAndPrice, ButtonValues[] values, bool doButton1OnClose = false, bool doButton2OnClose = false)
        {
            Open(new MessageViewParams { Text = text, HasTextAndPrice = hasTextAndPrice, Values = values, DoButton1OnClose = doButton1OnClose, DoButton2OnClose = doButton2OnClose });
        }

        public void Open(MessageViewParams viewParams)
        {
            // An active dialog keeps its current params, and the new request waits on the stack.
            if (this.gameObject.activeSelf)
            {
                _stack.Push(viewParams);
                return;
            }
            _params = viewParams;
            if (_params.Values == null)
            {
                // With no buttons given, a single default "OK" button is shown.
                _params.Values = new ButtonValues[1] { new ButtonValues() };
            }
            // Finishes any tween still on the transform, callbacks included, before the new
            // opening animation starts.
            this.gameObject.transform.DOComplete(true);
            base.Open();

            Constants.ShakeScale(1, this.gameObject.transform);
            binding.SetText(() => MessageView.Text, _params.Text);
            binding.SetVisible(() => MessageView.HasTextAndPrice, _params.HasTextAndPrice);
            binding.SetOnClick(() => MessageView.Back, () =>
            {
                Close(true);
            });
            // The two-button layout appears only for exactly two values; only indexes 0 and 1 are
            // ever bound.
            binding.SetVisible(() => MessageView.Has2Buttons, _params.Values.Length == 2);

            var btn1 = _params.Values[0];
            binding.SetVisible(() => MessageView.HasPriceText, btn1.hasPriceText);
            binding.SetColor(() => MessageView.ClickColor, btn1.color);
            binding.SetOnClick(() => MessageView.Click, () =>
            {
                if (btn1.action != null)
                {
                    btn1.action();
                }
                // Nulling the field changes the caller's ButtonValues, so a later Close(true) will
                // not run this action again.
                btn1.action = null;// call action only once

                Close();
            });
            binding.SetText(() => MessageView.ClickText, btn1.text);
            binding.SetSprite(() => MessageView.PriceIconSprite, btn1.priceIconSprite);
            if (_params.Values.Length > 1)
			{
                var btn2 = _params.Values[1];
                binding.SetOnClick(() => MessageView.Click1, () =>
                {
                    if (btn2.action != null)
                    {
                        btn2.action();
                    }
                    btn2.action = null;// call action only once

                    Close();
                });
                binding.SetText(() => MessageView.Click1Text, btn2.text);
            }
        }

        private void Close(bool callEvent = false)
        {
            // Only back-closing (callEvent true) fires the flagged actions; button clicks close
            // with false because their own action already ran.
            if (callEvent && _params.DoButton1OnClose && _params.Values.Length > 0 && _params.Values[0].action != null)
			{
                _params.Values[0].action();
                _params.Values[0].action = null;
			}
            if (callEvent && _params.DoButton2OnClose && _params.Values.Length > 1 && _params.Values[1].action != null)
			{
                _params.Values[1].action();
                _params.Values[1].action = null;
			}

            // Shrinks to 0.1 over 0.3 s. The queued message opens after base.Close, once the
            // object is inactive, so that Open call is not pushed back onto the stack.
            this.gameObject.transform.DOScale(new Vector3(.1f, .1f, 1), .3f).OnComplete(() =>
            {
                base.Close();
                if (_stack.Count > 0)
                {
                    Open(_stack.Pop());
                }
            });
        }
    }
}
