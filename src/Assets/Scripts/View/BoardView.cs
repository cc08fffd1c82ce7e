namespace Assets.Scripts.View
{
    /// <summary>
    /// Binding keys of the hop-over board view: its buttons, the level name, the hint count and the
    /// used-hints badge (its transform holds the pins drawn by Constants.UpdateHintsText).
    /// </summary>
    public class BoardView
    {
        public static object IsVisible;
        public static object Pause;
        public static object Hint;
        public static object Undo;
        public static object LevelNameText;
        public static object HintsText;
        public static object IsHintsUsed;
    }
}
