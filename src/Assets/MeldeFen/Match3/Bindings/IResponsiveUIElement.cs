using System;

namespace Assets.MeldeFen.Match3.Bindings
{
    /// <summary>
    /// Something an editor list item stands for whose value the item can change once selected.
    /// </summary>
    public interface IResponsiveUIElement
    {
        /// <summary>
        /// The action the selected item runs with a change of value, such as +1 or -1.
        /// </summary>
        Action<int> GetChangeValueAction();
    }
}
