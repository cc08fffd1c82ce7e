/*
 * Border handler for goo: only HoneyLikeToken tokens get borders, drawn from GooMechanicNode's
 * arrays toward points that have no token or a token that is not a HoneyLikeToken.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Borders
{
    public class GooBordersHandler : AbstractBordersHandler
    {
        private readonly AbstractToken _token;

        /// <summary>
        /// Built once, when the class is first used, so GooMechanicNode.Instance must be ready by
        /// then; if that node later assigns new arrays to those fields, this table does not see
        /// them.
        /// </summary>
        private static readonly Transform[][] ArraysImpl =
        {
            AbstractMechanicNode<GooMechanicNode>.Instance.GooBorders,
            AbstractMechanicNode<GooMechanicNode>.Instance.GooOutCorners,
            AbstractMechanicNode<GooMechanicNode>.Instance.GooRightInCorners
        };

        public GooBordersHandler(AbstractToken c)
            : base(c.transform)
        {
            _token = c;
        }

        protected override bool CanHaveBorders
        {
            get { return _token is HoneyLikeToken; }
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
            return t == null || !(t is HoneyLikeToken);
        }
    }
}
