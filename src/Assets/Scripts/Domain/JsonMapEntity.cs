/*
 * Serialized map entity: a name, a two-element grid position and an arrow angle, which can be
 * turned into a grid point.
 */
using Gamelogic.Grids;

namespace Assets.Scripts.Domain
{
    public class JsonMapEntity
    {
        public string name;
        public int[] position;
        public float arrowAngle;

        public RectPoint GetPoint()
        {
            return new RectPoint(position[0], position[1]);
        }
    }
}
