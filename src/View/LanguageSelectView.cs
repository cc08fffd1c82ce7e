namespace View
{
    /// <summary>
    /// Binding keys of the language list; the fields only name the bound objects.
    /// </summary>
    public class LanguageSelectView
    {
        public static object IsVisible;
        public static object Back;
        public static object Languages;
    }
}
