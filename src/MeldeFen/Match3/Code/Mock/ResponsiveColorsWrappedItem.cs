/*
 * Shows an editor value labelled "Colors" as a responsive UI item, using the editor mechanic
 * node's colours icon. A caller passes the text to UpdateValue, which stores it and asks the base
 * class to refresh the item under the fixed key. The base class then reads the text and icon back
 * through the two overrides.
 */
using System.Linq.Expressions;
using MeldeFen.Match3.Code.Mechanic.Node;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
    public class ResponsiveColorsWrappedItem : AbstractResponsiveWrappedItems<string>
    {
        private const string Key = "Colors";

        /// <summary>
        /// '/Canvas/UpBody/UpScrollView/Items'
        /// </summary>
        private readonly Expression<System.Func<object>> _pathExpression = () => M3UIView.UpItems;

        private string _textValue;

        protected override Expression<System.Func<object>> PathExpression
        {
            get { return _pathExpression; }
        }

        protected override string GetTextByTarget(string key)
        {
            // Ignores the key and returns whatever UpdateValue last stored; before the first call
            // it is null.
            return _textValue;
        }

        protected override GameObject GetGOByTarget(string key)
        {
            return AbstractMechanicNode<EditorMechanicNode>.Instance.ColorsIcon;
        }

        public void UpdateValue(string textValue)
        {
            _textValue = textValue;
            UpdateItem(Key);
        }
    }
}
