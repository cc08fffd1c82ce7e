/*
 * Base for item lists whose click clears the editor selection, then selects the clicked binding's
 * SelectableUIItem.
 */
using System.Linq.Expressions;
using Assets.MeldeFen.Match3.Bindings;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

public abstract class AbstractResponsiveWrappedItems<T> : MyWrappedItems<T>
{
    protected override void OnClick(tk2dOnClickBinding binding, GameObject go, T key)
    {
        Singleton<M3Core>.Instance.EditorUtils.ClearSelection();
        var selectable = binding.GetComponent<MeldeFen.Match3.Code.Mock.SelectableUIItem>();
        var component = go.GetComponent<IResponsiveUIElement>();
        // With no IResponsiveUIElement on the picture, the selectable keeps its existing
        // ChangeValue and is still selected.
        if (component != null)
        selectable.ChangeValue = component.GetChangeValueAction();
        selectable.Select();

    }
}
