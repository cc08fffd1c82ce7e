/*
 * Border handler for snow: a token whose Snow value is above 0 draws SnowMechanicNode borders
 * toward points that have no token or a token whose Snow value is 0 or less.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Borders
{
    public class SnowBordersHandler : AbstractBordersHandler
    {
        private readonly AbstractToken _token;

        private static readonly Transform[][] ArraysImpl =
        {
            AbstractMechanicNode<SnowMechanicNode>.Instance.SnowBorders,
            AbstractMechanicNode<SnowMechanicNode>.Instance.SnowOutCorners,
            AbstractMechanicNode<SnowMechanicNode>.Instance.SnowRightInCorners
        };

        public SnowBordersHandler(AbstractToken token)
            : base(token.transform)
        {
            _token = token;
        }

        protected override bool CanHaveBorders
        {
            get { return _token["Snow"] > 0; }
        }

        protected override RectPoint Point
        {
            get { return _token.Point; }
        }

        protected override Transform[][] Arrays
        {
            get { return ArraysImpl; }
        }

        protected override bool HasBorderWith(RectPoint point)
        {
            AbstractToken t;
            Core.tokens.TryGetValue(point, out t);

            // The holder indexer reads 0 for a token without a Snow mechanic, so such a neighbour
            // counts as a border, just as an empty point does.
            return t == null || !(t["Snow"] > 0);
        }
    }
}
