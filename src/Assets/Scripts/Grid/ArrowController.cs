namespace Assets.Scripts.Grid
{
    /// <summary>
    /// An arrow on the floor: a cat that lands on it slides on the way it points
    /// (MapEntity.GetArrowVector: 0 degrees points west, each 90 turns it a quarter anticlockwise).
    /// </summary>
    public abstract class ArrowController : MapEntity
    {
        public override MapLayer Layer
        {
            get { return MapLayer.Bg; }
        }
    }
}
