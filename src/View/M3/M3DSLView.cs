/*
 * Binding keys for the M3DSLView visibility and back button.
 */
namespace View.M3
{
    public class M3DSLView
    {
        public static object IsVisible;
        public static object Back;
    }
}
