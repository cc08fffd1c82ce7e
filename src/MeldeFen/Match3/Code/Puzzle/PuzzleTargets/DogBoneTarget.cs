/*
 * Covers the dog-bone objective, but its two methods look at different token types:
 * GetTargetPoints yields the points of DogTreatToken instances, while CountTargets counts
 * DogBoneToken instances.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using PathologicalGames;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class DogBoneTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.DogBone; }
        }

        public override System.Func<object> IconGO
        {
            get { return () => DogPathMechanicNode.Instance.DogBoneToken.gameObject; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return
                from t in Singleton<M3Core>.Instance.tokens.Values.OfType<DogTreatToken>()
                select t.Point;
        }

        /// <summary>
        /// The count therefore moves only as DogBoneTokens appear or leave the board, independently
        /// of how many treat points are reported.
        /// </summary>
        public override int CountTargets()
        {
            return (
                    from dT in Core.tokens.Values.OfType<DogBoneToken>()
                    select dT
                ).Count();
        }
    }
}
