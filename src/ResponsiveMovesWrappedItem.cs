/*
 * Shows a "Moves" value as a responsive UI item with the editor node's moves icon. UpdateValue
 * stores the caller's text and refreshes the item under the fixed key, and the base class reads
 * the text and icon back through the overrides.
 */
using System.Linq.Expressions;
using MeldeFen.Match3.Code.Mechanic.Node;
using UnityEngine;

public class ResponsiveMovesWrappedItem : AbstractResponsiveWrappedItems<string>
{
    private const string Key = "Moves";
    private string _textValue;

    /// <summary>
    /// '/Canvas/UpBody/UpScrollView/Items'
    /// </summary>
    private readonly Expression<System.Func<object>> _pathExpression = () => M3UIView.UpItems;

    protected override Expression<System.Func<object>> PathExpression
    {
        get { return _pathExpression; }
    }

    protected override string GetTextByTarget(string key)
    {
        // Returns the last text passed to UpdateValue, whatever the key; it is null before the
        // first call.
        return _textValue;
    }

    protected override GameObject GetGOByTarget(string key)
    {
        return AbstractMechanicNode<EditorMechanicNode>.Instance.MovesLeftIcon;
    }

    public void UpdateValue(string textValue)
    {
        _textValue = textValue;
        UpdateItem(Key);
    }
}
