/*
 * Reports the crate objective by reading the "Crate" value stored on each AbstractToken; any token
 * with a positive value is one target regardless of its size. Both methods share the filter, so
 * tokens with values 2 and 1 count as two targets, not three.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class CratesTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Crates; }
        }

        /// <summary>
        /// Uses the first entry of Crates as the icon, read only when the delegate runs.
        /// </summary>
        public override System.Func<object> IconGO
        {
            get
            {
                return () => CrateMechanicNode.Instance.Crates[0].gameObject;
            }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return
                from t in Singleton<M3Core>.Instance.tokens.Values.OfType<AbstractToken>()
                where t["Crate"] > 0
                select t.Point;
        }

        public override int CountTargets()
        {
            return (
                    from t in Core.tokens.Values.OfType<AbstractToken>()
                    where t["Crate"] > 0
                    select t
                ).Count();
        }
    }
}
