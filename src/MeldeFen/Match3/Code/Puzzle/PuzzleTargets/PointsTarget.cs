/*
 * Score target that reports no board points of its own. GetArgsList returns the stored argsList
 * directly instead of building a list through the base class, and the remaining amount is read
 * from the core's recorded targets for the Points type.
 */
using System;
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.M3Line.Code;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class PointsTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.Points; } }

        public override Func<object> IconGO
        {
            get { return () => { return LineMechanicNode.Instance.PointsTargetIcon; }; }
        }

        public override List<JsonTargetArgs> GetArgsList()
        {
            // The stored list instance itself is returned, so a caller that modifies it also
            // changes this target's args.
            return argsList;
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }
    }
}
