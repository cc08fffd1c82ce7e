/*
 * Declares the binding key and view handler for the resource-emitter layer. Back presses are not
 * handled here, since OnBackButton returns false, and the layer sits at order 1.
 */
using System;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts.View
{
    public class ResourceEmitterBindingView
    {
        public static object IsVisible;
    }

    [Assets.Scripts.View.Attribute.BindingValue("ResourceEmitterView")]
    public class ResourceEmitterViewHandler : MyViewHandler<ResourceEmitterViewHandler>
    {
        protected override System.Linq.Expressions.Expression<Func<object>> propertyExpression
        {
            get { return () => ResourceEmitterBindingView.IsVisible; }
        }
        
        public override bool OnBackButton()
        {
            return false;
        }

        public override int ZOrder
        {
            get { return 1; }
        }
    }
}
