/*
 * Colourless bomb kept at level 99. Through LineConverterToken.GetPoints it targets its own point,
 * the level-6 area around it and every cell key of the board.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Token;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using JetBrains.Annotations;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    [UsedImplicitly]
    public class BigBombToken : AbstractLineBombToken
    {
        private static readonly PointList<RectPoint> Directions = RectPoint.DiagonalDirections;
        private const string InvertedName = null;
        private int _maxLevel = 99;

        public override TokenColor Color
        {
            // Always reads All and ignores writes, so loaded or random colours never apply.
            get { return TokenColor.All; }
            set { }
        }

        public override void Init(M3Core _m3Core) {
            base.Init(_m3Core);
            // Level is forced to 99 here and again in InitColor, which skips colour selection
            // entirely. 99 is the threshold at which GetPoints adds all cell keys.
            Level = MaxLevel;
        }

        public override void InitColor(TokenColor? tokenColor, bool forceLoadColor = false) {
            Level = MaxLevel;
        }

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
            var result = new OrderedSet<RectPoint> {Point};
            result.AddRange(LineConverterToken.GetPoints(Point, Level));
            return result;
        }
    }
}
