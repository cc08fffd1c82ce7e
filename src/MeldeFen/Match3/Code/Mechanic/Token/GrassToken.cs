/*
 * Marks a fixed grass tile that feeds the grass puzzle target while the component is enabled,
 * adding one to that target, for all colors, each time a pop removes it.
 */
using System;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class GrassToken : AbstractSnowToken, ICollectableMechanic, IClampedCollectable
    {
        public override bool IsFixed
        {
            get { return true; }
        }


        public PuzzleTargetType PuzzleTargetType
        {
            get
            {
                return PuzzleTargetType.Grass;
            }
        }

        public int[] GetClampRange()
        {
            // Both bounds equal the live grass count, so with 7 grass tokens on the board the
            // range is [7, 7] and the target cannot be set to anything else.
            int count =
                Core.tokens.Values.OfType<GrassToken>().Count();

            return new int[] { count, count };
        }

        protected override bool CanChange
        {
            get { return true; }
        }

        private void OnEnable()
        {
            OnRemovedByPopEvent += RemovedByPop;
        }

        private void OnDisable()
        {
            OnRemovedByPopEvent -= RemovedByPop;
        }

        private void RemovedByPop()
        {
            Core.PuzzleValues.IncTarget(PuzzleTargetType.Grass, TokenColor.All);
        }
    }

}
