/*
 * Line bomb that fires east and west up to Level cells. Its inverted form is VertLineBombToken,
 * with which it shares no direction, so CanRotate between the two is false.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Grids;
using JetBrains.Annotations;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    [UsedImplicitly]
    public class HorLineBombToken : BaseLineBombToken
    {
        private static readonly RectPoint[] Directions = {
            RectPoint.East,
            RectPoint.West,
        };
        private const string InvertedName = "VertLineBombToken";

        protected override IEnumerable<RectPoint> LineBombDirections {
            get { return Directions; }
        }

        public override string InvertedTokenName {
            get { return InvertedName; }
        }

        protected override void UpdateSpriteColor()
        {
            string spriteName = LineControl.Instance.GetSpriteNameByColor(_color);
            // The colour's base name plus a suffix selects the horizontal symbol and the shared
            // background.
            Symbol.SetSprite(spriteName + "_Horizontal");
            sprite.SetSprite(spriteName + "_BG");
        }
    }
}
