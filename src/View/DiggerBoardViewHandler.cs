using System;
using System.Linq.Expressions;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Fx;

namespace View
{
    /// <summary>
    /// Binding keys of the digger board view.
    /// </summary>
    public class DiggerBoardView
    {
        public static object IsVisible;
        public static object Back;
    }

    /// <summary>
    /// The digger board opened by the title view's digger button; back fades over to the title
    /// view again.
    /// </summary>
    [BindingValue("DiggerBoardView")]
    public class DiggerBoardViewHandler : MyViewHandler<DiggerBoardViewHandler>
    {
        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => DiggerBoardView.IsVisible; }
        }

        public override int ZOrder
        {
            get { return 1; }
        }

        public override bool OnBackButton()
        {
            UnbindAll();
            Fader.Instance.FadeInOut(() =>
            {
                Close();
                Views.Get<TitleViewHandler>().Open();
            }, 0.2f);
            return true;
        }

        public override void Open()
        {
            base.Open();
            SetOnClick(() => DiggerBoardView.Back, () => OnBackButton());
        }
    }
}
