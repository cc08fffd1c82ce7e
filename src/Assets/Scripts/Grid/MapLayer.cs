/*
 * Map layers, with Any first and therefore value zero.
 */
namespace Assets.Scripts.Grid
{
    public enum MapLayer
    {
        Any,
        Bg,
        Top,
        HintOverlay,
        Fin
    }
}
