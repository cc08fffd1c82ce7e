namespace MeldeFen.M3Line.Code
{
    /// <summary>
    /// Binding paths for the line mode's views; the fields are only referenced by expressions,
    /// never read for values.
    /// </summary>
    public class M3LineView
    {
        public static object Heroes;
    }
}
