/*
 * Line bomb that reaches up to Level cells, at most 6, along each of its directions.
 */
using Assets.MeldeFen.Match3;
using JetBrains.Annotations;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public abstract class BaseLineBombToken : AbstractLineBombToken
    {
        private const int Max = 6; 

        protected override int MaxLevel {
            get { return Max; } 
        }

        public override OrderedSet<RectPoint> SelectVictims()
        {
            var list = new OrderedSet<RectPoint>();

            // i = 0 adds the bomb's own point. A horizontal bomb at Level 2 yields its point plus
            // two cells each to the east and the west, 5 in all.
            for (int i = 0; i <= Level; i++)
            {
                foreach (var item in LineBombDirections)
                {
                    list.Add(Point + item*i);
                }
            }

            return list;
        }
    }
}
