namespace Assets.Scripts.Grid
{
    /// <summary>
    /// A walkthrough arrow drawn over the board; it takes no part in the game.
    /// </summary>
    public class HintArrowController : MapEntity
    {
        public override MapLayer Layer
        {
            get { return MapLayer.HintOverlay; }
        }
    }
}
