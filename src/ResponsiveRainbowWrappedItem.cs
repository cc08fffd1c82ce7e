/*
 * Shows a rainbow token value as a responsive UI item. Here the key string "RainbowToken" is also
 * the name used to fetch the icon prefab from M3Prefabs. UpdateValue stores the caller's text and
 * then refreshes the item under that key.
 */
using System.Linq.Expressions;
using Assets.MeldeFen.Match3;
using Gamelogic.Extensions;
using UnityEngine;

public class ResponsiveRainbowWrappedItem : AbstractResponsiveWrappedItems<string>
{
    private const string Key = "RainbowToken";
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
        return _textValue;
    }

    protected override GameObject GetGOByTarget(string key)
    {
        // Uses Key as the prefab name, so renaming the key also changes which prefab is requested.
        return Singleton<M3Prefabs>.Instance.GetGOByName(Key);
    }

    public void UpdateValue(string textValue)
    {
        _textValue = textValue;
        UpdateItem(Key);
    }
}
