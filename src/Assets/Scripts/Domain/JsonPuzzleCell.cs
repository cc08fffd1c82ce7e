/*
 * Data for a single puzzle cell, holding only its arrow angle.
 */
namespace Assets.Scripts.Domain
{
    public class JsonPuzzleCell
    {
        public float arrowAngle;
    }
}
