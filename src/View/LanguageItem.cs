using System;

namespace View
{
    /// <summary>
    /// One row of the language list: the flag sprite named after the language, its own name for
    /// it, and the click that picks it.
    /// </summary>
    public class LanguageItem
    {
        public string Sprite;
        public string Text;
        public Action OnClick;
    }
}
