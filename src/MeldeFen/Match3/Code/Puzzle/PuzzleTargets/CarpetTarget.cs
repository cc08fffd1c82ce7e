/*
 * Works on cells rather than tokens, reading each cell's "Carpet" value. The two methods use
 * different filters: points include any cell whose value is zero or below, while the count takes
 * only visible cells whose value is exactly zero.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class CarpetTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Carpet; }
        }

        public override System.Func<object> IconGO
        {
            get
            {
                return () => CarpetMechanicNode.Instance.Covers[0].gameObject;
            }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return
                from cell in Singleton<M3Core>.Instance.Cells.Values
                where cell["Carpet"] <= 0
                select cell.Point;
        }

        /// <summary>
        /// A hidden cell with a value of zero is thus left out of the count even though
        /// GetTargetPoints yields its point.
        /// </summary>
        public override int CountTargets()
        {
            return (
                    from cell in Core.Cells.Values
                    where cell["Carpet"] == 0 && cell.IsVisible
                    select cell
                ).Count();
        }
    }
}
