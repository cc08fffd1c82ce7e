/*
 * Bomb that clears a compact area around itself, growing with Level up to 5. Its inverted name is
 * null, so CanRotate is false when this bomb is the one passed in.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using JetBrains.Annotations;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    [UsedImplicitly]
    public class AreaLineBombToken : AbstractLineBombToken
    {
        private static readonly PointList<RectPoint> Directions = RectPoint.DiagonalDirections;
        private const string InvertedName = null;
        private int _maxLevel = 5;

        protected override IEnumerable<RectPoint> LineBombDirections {
            get { return Directions; }
        }

        public override string InvertedTokenName {
            get { return InvertedName; }
        }

        protected override int MaxLevel {
            get { return _maxLevel; }
        }

        public override OrderedSet<RectPoint> SelectVictims()
        {
            // Its own point plus the GetPoints area: Level 1 gives 5 cells, Level 2 a full 3x3 of
            // 9, and Level 5 gives 21.
            var result = new OrderedSet<RectPoint> {Point};
            result.AddRange(LineConverterToken.GetPoints(Point, Level));
            return result;
        }

        protected override void UpdateSpriteColor()
        {
            string spriteName = LineControl.Instance.GetSpriteNameByColor(_color);
            // The colour's base name plus a suffix selects both the area symbol and the
            // background.
            Symbol.SetSprite(spriteName + "_Area");
            sprite.SetSprite(spriteName + "_BG");
        }
    }
}
