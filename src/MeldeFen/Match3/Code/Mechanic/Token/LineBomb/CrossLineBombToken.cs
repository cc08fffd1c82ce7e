/*
 * Line bomb that fires along the main directions up to Level cells. It names XLineBombToken as its
 * inverted form and shares directions with the horizontal and vertical bombs, so it can rotate
 * with them.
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
    public class CrossLineBombToken : BaseLineBombToken
    {
        private static readonly PointList<RectPoint> Directions = RectPoint.MainDirections;
        private const string InvertedName = "XLineBombToken";

        protected override IEnumerable<RectPoint> LineBombDirections {
            get { return Directions; } 
        }

        public override string InvertedTokenName {
            get { return InvertedName; } 
        }

        protected override void UpdateSpriteColor()
        {
            string spriteName = LineControl.Instance.GetSpriteNameByColor(_color);

            // Symbol and background sprite names both start from the colour's base name given by
            // LineControl.
            Symbol.SetSprite(spriteName + "_Cross");
            sprite.SetSprite(spriteName + "_BG");
        }
    }
}
