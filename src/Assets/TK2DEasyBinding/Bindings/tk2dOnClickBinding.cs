using System;

namespace Assets.TK2DEasyBinding.Bindings
{
    /// <summary>
    /// A button binding: the tk2dUIItem on the same object runs the action set here. Inside a list
    /// item it is the one passed to an Action&lt;tk2dOnClickBinding&gt; field.
    /// </summary>
    public class tk2dOnClickBinding : tk2dBinding
    {
        public void Init()
        {
            HookClick();
        }

        public void Set(Action action)
        {
            SetOnClick(action);
        }
    }
}
