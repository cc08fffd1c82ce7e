namespace Assets.Scripts.Grid
{
    /// <summary>
    /// The finish: the level is solved when the last cat on the board stands on it.
    /// </summary>
    public class FinishController : MapEntity
    {
        public override MapLayer Layer
        {
            get { return MapLayer.Fin; }
        }
    }
}
