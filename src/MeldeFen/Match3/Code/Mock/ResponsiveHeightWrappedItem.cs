/*
 * Shows the board height as a responsive UI item with the editor node's height icon. UpdateValue
 * reads the current height from the M3Core singleton at call time, turns it into text and
 * refreshes the item under the "Height" key. The base class reads that text and icon back through
 * the overrides.
 */
using System.Linq.Expressions;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
    public class ResponsiveHeightWrappedItem : AbstractResponsiveWrappedItems<string>
    {
        private const string Key = "Height";

        private readonly Expression<System.Func<object>> _pathExpression = () => M3UIView.BoardItems;

        private string _textValue;

        protected override Expression<System.Func<object>> PathExpression
        {
            get { return _pathExpression; }
        }

        protected override string GetTextByTarget(string key)
        {
            // Returns the height text saved by the last UpdateValue call; before any call it is
            // null.
            return _textValue;
        }

        protected override GameObject GetGOByTarget(string key)
        {
            return AbstractMechanicNode<EditorMechanicNode>.Instance.HeightIcon;
        }

        public void UpdateValue()
        {
            // Reads the height fresh on each call, for example a height of 9 becomes "9", so the
            // label only changes when this is called again.
            _textValue = Singleton<M3Core>.Instance.height.ToString();
            UpdateItem(Key);
        }
    }
}
