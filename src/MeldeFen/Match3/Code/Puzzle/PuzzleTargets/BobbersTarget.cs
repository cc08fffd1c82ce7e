/*
 * Reports the bobber objective: each GlassBlockToken with HasBobber set is one remaining target,
 * located at its own point. The point list reads the board through Singleton<M3Core>.Instance
 * while the count reads Core, both with the same filter.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class BobbersTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Bobbers; }
        }

        /// <summary>
        /// Returned as a delegate, so WaterMechanicNode.Instance is looked up only when the icon is
        /// actually requested.
        /// </summary>
        public override System.Func<object> IconGO
        {
            get
            {
                return () => WaterMechanicNode.Instance.Bobbers.gameObject;
            }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return
                from t in Singleton<M3Core>.Instance.tokens.Values.OfType<GlassBlockToken>()
                where t.HasBobber
                select t.Point;
        }

        public override int CountTargets()
        {
            return (
                    from token in Core.tokens.Values.OfType<GlassBlockToken>()
                    where token.HasBobber
                    select token
                ).Count();
        }
    }
}
