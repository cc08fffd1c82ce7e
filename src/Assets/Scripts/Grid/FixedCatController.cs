namespace Assets.Scripts.Grid
{
    /// <summary>
    /// A cat that never jumps (MapEntity.FillPossibleMoves gives it no moves); others can hop over it.
    /// </summary>
    public class FixedCatController : CatController
    {
    }
}
