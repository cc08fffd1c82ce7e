/*
 * Records one move from point1 to point2; its "p1->p2" text form drives both equality and hashing,
 * so they stay consistent in hash sets.
 */
using Gamelogic.Grids;

namespace Assets.Scripts.Nodes
{
    public class MoveAction
    {
        public RectPoint point1;
        public RectPoint point2;

        public override string ToString()
        {
            return point1 + "->" + point2;
        }

        public override bool Equals(object obj)
        {
            return ToString().Equals(obj.ToString());
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
