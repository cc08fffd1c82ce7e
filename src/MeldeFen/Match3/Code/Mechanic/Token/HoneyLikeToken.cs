/*
 * Base for honey-style tokens that draw goo borders joining them to neighbouring honey-like
 * tokens. Any visual change redraws this token's borders and then those of nearby honey-like
 * tokens, so shared edges stay consistent on both sides.
 */
using Gamelogic.Grids;
using MeldeFen.Match3.Code.Mechanic.Borders;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public abstract class HoneyLikeToken : AbstractToken
    {
        private GooBordersHandler _gooBordersHandler;

        protected void UpdateVisual(bool isUpdateSelf, bool isUpdateAround, RectPoint[] points)
        {
            UpdateGoo();
        }

        protected void UpdateGoo()
        {
            UpdateGooBorders();
            UpdateGooBordersAround();
        }

        public void UpdateGooBorders()
        {
            // The border handler is created on first use.
            if (_gooBordersHandler == null)
            {
                _gooBordersHandler = new GooBordersHandler(this);
            }
            _gooBordersHandler.UpdateBorders();
        }

        public void UpdateGooBordersAround()
        {
            UpdateGooBordersAround(Point);
        }

        private void UpdateGooBordersAround(RectPoint p)
        {
            // Each step visits the neighbour in direction i and the diagonal reached by also
            // stepping in the next direction, so the four steps together cover all eight
            // surrounding cells; tokens that are still moving are skipped.
            for (int i = 0; i < 4; ++i)
            {
                AbstractToken up, upRight;
                var upPoint = p + AbstractToken.directions[i];
                Core.tokens.TryGetValue(upPoint, out up);
                RectPoint upRightPoint = upPoint + AbstractToken.directions[(i + 1) % 4];
                Core.tokens.TryGetValue(upRightPoint, out upRight);
                HoneyLikeToken upHoney = up as HoneyLikeToken;
                if (upHoney != null && !upHoney.IsMoving)
                    upHoney.UpdateGooBorders();
                HoneyLikeToken upRightHoney = upRight as HoneyLikeToken;
                if (upRightHoney != null && !upRightHoney.IsMoving)
                    upRightHoney.UpdateGooBorders();
            }
        }
    }
}
