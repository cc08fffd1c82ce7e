/*
 * Line bonus that recolours the plain tokens around it to a chosen colour and restores them when
 * selection is lost. _converted maps each recoloured token to its original colour, so
 * ConvertAround and UnConvertAround must alternate. The static GetPoints also defines the areas
 * hit by the area and big bombs.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using JetBrains.Annotations;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    [UsedImplicitly]
    public class LineConverterToken : AbstractLineBonus
    {
        private readonly Dictionary<AbstractToken, TokenColor> _converted = new Dictionary<AbstractToken, TokenColor>(); 
        private const int Max = 6; 

        protected override int MaxLevel {
            get { return Max; } 
        }

        public override bool IsInteractive {
            get { return false; }
        }

        public override void OnLostSelection()
        {
            UnConvertAround();
        }

        public void ConvertAround(TokenColor color)
        {
            var points = GetPoints(Point, Level);
            foreach (var item in points)
            {
                // Only SimpleTokens whose colour is not None are recoloured. Dictionary.Add throws
                // if a token is already recorded, so ConvertAround must not run twice without
                // UnConvertAround in between.
                var simpleToken = Core.GetInteractiveToken(item) as SimpleToken;
                if (simpleToken != null && simpleToken.Color != TokenColor.None)
                {
                    _converted.Add(simpleToken, simpleToken.Color);
                    simpleToken.Color = color;
                }
            }
        }

        /// <summary>
        /// Builds the area around p, never p itself, by nested steps of a 5x5 square. Level 1 gives
        /// the 4 orthogonal neighbours, 2 adds the diagonals (8), 3 the cells two steps out
        /// orthogonally (12). Levels 4 and 5 each add 4 knight-move cells (16, 20), and 6 adds the
        /// far corners (24). Level 99 also adds every board cell, and below 1 the set is empty.
        /// Points are not checked against the board.
        /// </summary>
        public static IEnumerable<RectPoint> GetPoints(RectPoint p, int lvl)
        {
            var result = new HashSet<RectPoint>(); 

            if ( lvl >=1 ) {
                foreach (var d in RectPoint.MainDirections) {
                    result.Add(p + d);
                }
            }
            if ( lvl >=2 ) {
                foreach (var d in RectPoint.DiagonalDirections) {
                    result.Add(p + d);
                }
            }
            if ( lvl >=3 ) {
                foreach (var d in RectPoint.MainDirections) {
                    result.Add(p + d * 2);
                }
            }
            if ( lvl >=4 ) {
                result.Add(p + RectPoint.NorthEast * 2 + RectPoint.South);
                result.Add(p + RectPoint.NorthWest * 2 + RectPoint.East);
                result.Add(p + RectPoint.SouthWest * 2 + RectPoint.North);
                result.Add(p + RectPoint.SouthEast * 2 + RectPoint.West);
    		}
            if ( lvl >=5 ) {
                result.Add(p + RectPoint.NorthEast * 2 + RectPoint.West);
                result.Add(p + RectPoint.NorthWest * 2 + RectPoint.South);
                result.Add(p + RectPoint.SouthWest * 2 + RectPoint.East);
                result.Add(p + RectPoint.SouthEast * 2 + RectPoint.North);
            }
            if ( lvl >= 6 ) {
                foreach (var d in RectPoint.DiagonalDirections) {
                    result.Add(p + d*2);
                }
            }
            if (lvl >= 99)
            {
                result.AddRange( M3Core.Instance.Cells.Keys );
            }
            return result;
        }

        public override bool IsImmuneToBombs
        {
            get { return true; }
        }

        public void UnConvertAround()
        {

            // Restores each recorded token's original colour, then forgets all records.
            foreach (var item in _converted)
            {
                item.Key.Color = item.Value;
            }
            _converted.Clear();
        }

		public override void Clear() {
			base.Clear();
			// Drops the records without restoring any colours.
			ClearConverted();
		}

		private void ClearConverted() {
			_converted.Clear();
		}

		protected override void UpdateSpriteColor()
        {
            string spriteName = Control.LineControl.Instance.GetSpriteNameByColor(_color);
			// Uses the colour's base name with the converter suffix as the only sprite.
			sprite.SetSprite( spriteName + "_Converter" );
        }

    }
}
