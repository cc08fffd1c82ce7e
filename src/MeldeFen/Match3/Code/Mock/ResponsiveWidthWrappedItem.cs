/*
 * Shows the board width as a responsive UI item with the editor node's width icon. UpdateValue
 * reads the current width from the M3Core singleton at call time, turns it into text and refreshes
 * the item under the "Width" key. The base class reads that text and icon back through the
 * overrides.
 */
using System.Linq.Expressions;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
    public class ResponsiveWidthWrappedItem : AbstractResponsiveWrappedItems<string>
    {
        private const string Key = "Width";

        private readonly Expression<System.Func<object>> _pathExpression = () => M3UIView.BoardItems;

        private string _textValue;

        protected override Expression<System.Func<object>> PathExpression
        {
            get { return _pathExpression; }
        }

        protected override string GetTextByTarget(string key)
        {
            // Returns the width text saved by the last UpdateValue call; before any call it is
            // null.
            return _textValue;
        }

        protected override GameObject GetGOByTarget(string key)
        {
            return AbstractMechanicNode<EditorMechanicNode>.Instance.WidthIcon;
        }

        public void UpdateValue()
        {
            // Reads the width fresh on each call, for example a width of 8 becomes "8", so the
            // label only changes when this is called again.
            _textValue = Singleton<M3Core>.Instance.width.ToString();
            UpdateItem(Key);
        }
    }
}
