/*
 * Handles clicks on puzzle target items in the editor's targets list. A click first clears the
 * editor's selection. It then looks for a collectable mechanic on the clicked object, either
 * directly or through a holder component. If it finds one, it wraps the mechanic in a responsive
 * element, gives its change-value action to the item's SelectableUIItem and selects that item.
 */
using System.Linq.Expressions;
using Assets.MeldeFen.Match3;
using Assets.MeldeFen.Match3.Bindings;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Code.Mechanic.Token.Collectable;
using MeldeFen.Match3.Code.Mechanic.Token.ResponsiveUI;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;


namespace MeldeFen.Match3.Code.Mock
{
    public class TargetWrappedItems : AbstractTargetWrappedItems
    {
        private readonly Expression<System.Func<object>> _pathExpression = () => M3UIView.Targets;

        protected override Expression<System.Func<object>> PathExpression
        {
            get { return _pathExpression; }
        }

        protected override void OnClick(tk2dOnClickBinding binding, GameObject go, PuzzleTargetInst key)
        {
            // Clears the selection before anything else, so even a click that finds no collectable
            // still drops the earlier selection.
            M3Core.Instance.EditorUtils.ClearSelection();
            var itemUI = binding.GetComponent<SelectableUIItem>();

            ICollectableMechanic cm = go.GetComponent<ICollectableMechanic>();
            if (cm == null)
            {
                // Fallback lookup: some objects hold their collectable through a holder instead of
                // carrying it directly.
                IColleclableHolder holder = go.GetComponent<IColleclableHolder>();
                if (holder != null) cm = holder.Collectable;
            }
            if (cm != null)
            {
                IResponsiveUIElement res = new TargetResponsiveUIElement(cm);
                // Hands over the action from the responsive element so that value changes made
                // through the selected item reach this collectable.
                itemUI.ChangeValue = res.GetChangeValueAction();
                itemUI.Select();
            }
        }
    }
}
