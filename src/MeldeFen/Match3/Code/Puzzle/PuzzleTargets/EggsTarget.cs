/*
 * Gathers cells tied to each egg on the board, while the count comes from GetFromCoreTargets for
 * this Type. The points are built eagerly into a HashSet, so a cell below several eggs appears
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using System;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class EggsTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Eggs; }
        }

        public override System.Func<object> IconGO
        {
            get { return () => EggMechanicNode.Instance.Token.gameObject; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            var eggs =
                Singleton<M3Core>.Instance.tokens.Values.OfType<EggToken>().ToList();

            var pts=new HashSet<RectPoint>();

            foreach (var egg in eggs)
            {
                // An egg that is not free marks its own cell.
                if(!egg.IsFree)
                    pts.Add(egg.Point);

                CellController ccBottom = Singleton<M3Core>.Instance.Cells[egg.Point].BottomCell;
                if (ccBottom == null) continue;

                // Walks down the BottomCell chain, adding each visible cell holding a non-egg
                // token; below an egg, a hidden cell, a simple token and a second egg yield only
                // the simple token's cell.
                while (ccBottom!=null)
                {
                    if (ccBottom.IsVisible && ccBottom.Token!=null)
                    {
                        if (!(ccBottom.Token is EggToken)) pts.Add(ccBottom.Point);
                    }
                    ccBottom = ccBottom.BottomCell;
                }
            }
            
            return pts;
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }

    }
}
