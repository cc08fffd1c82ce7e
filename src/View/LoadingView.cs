/*
 * Declares the loading screen's visibility binding key and a handler bound to it that adds no
 * behaviour.
 */
using System;
using System.Linq.Expressions;

namespace View
{
    public class LoadingView {
        public static object IsVisible;
    }

    public class LoadingViewHandler : Assets.Scripts.View.MyViewHandler<LoadingViewHandler>
    {
        protected override Expression<Func<object>> propertyExpression {
            get { return () => LoadingView.IsVisible; }
        }
    }
}
