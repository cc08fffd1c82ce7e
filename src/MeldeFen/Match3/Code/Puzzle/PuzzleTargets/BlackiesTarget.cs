/*
 * Reports the blackie objective from the live board: every SnowToken in the core's token table
 * whose HasBlackie flag is set is one remaining target. GetTargetPoints and CountTargets use the
 * same filter, so three flagged snow tokens give three points and a count of three.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    /// <summary>
    /// Mission is complete when player clears all cells of blackies
    /// </summary>
    public class BlackiesTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Blackies; }
        }

        public override System.Func<object> IconGO
        {
            get { return () => SnowMechanicNode.Instance.ItemInSnow.gameObject; }
        }

        /// <summary>
        /// The query is deferred, so each enumeration rescans the current tokens.
        /// </summary>
        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return
                from t in Singleton<M3Core>.Instance.tokens.Values.OfType<SnowToken>()
                where t.HasBlackie
                select t.Point;
        }

        public override int CountTargets()
        {
            return (
                    from token in Core.tokens.Values.OfType<SnowToken>()
                    where token.HasBlackie
                    select token
                ).Count();
        }
    }
}
