/*
 * Line bomb that fires along the four diagonals up to Level cells. Its inverted form is
 * CrossLineBombToken, which shares none of these directions; it does share them with the area and
 * big bombs.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Grids;
using JetBrains.Annotations;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    [UsedImplicitly]
    public class XLineBombToken : BaseLineBombToken
    {
        private static readonly PointList<RectPoint> Directions = RectPoint.DiagonalDirections;
        private const string InvertedName = "CrossLineBombToken";

        protected override IEnumerable<RectPoint> LineBombDirections {
            get { return Directions; } 
        }

        public override string InvertedTokenName {
            get { return InvertedName; } 
        }

        protected override void UpdateSpriteColor()
        {
            string spriteName = LineControl.Instance.GetSpriteNameByColor(_color);

            // The colour's base name plus a suffix selects the diagonal symbol and the shared
            // background.
            Symbol.SetSprite(spriteName + "_Diagonal");
            sprite.SetSprite(spriteName + "_BG");
        }
    }
}
