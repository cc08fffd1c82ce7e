/*
 * Drives the cell chooser overlay: visibility is bound through M3ChooseCellView.IsVisible, and
 * Open and Close swap the pickaxe button sprite between pressed and normal.
 */
using System;
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using View.M3;

namespace Assets.Scripts.View
{
    public class M3ChooseCellView
    {
        public static object IsVisible;
    }

    [BindingValue("M3ChooseCellView")]
    public class M3ChooseCellViewHandler : MyViewHandler<M3ChooseCellViewHandler>
    {
        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3ChooseCellView.IsVisible; }
        }

        /// <summary>
        /// Consumes the back press without closing the chooser.
        /// </summary>
        public override bool OnBackButton()
        { 
            return true;
        }

        public override int ZOrder
        {
            get { return 2; }
        }

        public override void Open()
        {
            base.Open();

            binding.SetSprite(() => M3BoardView.PickaxeSprite, "LeftRightButtonBGPressed");
        }

        public override void Close()
        {
            base.Close();

            binding.SetSprite(() => M3BoardView.PickaxeSprite, "LeftRightButtonBG");
        }
    }
}
