/*
 * Describes a goal about beetles. Its board positions are every token whose "Beetle" value is
 * above zero, and its remaining count is the amount of the first Beetles entry in the core's
 * target list.
 */
using System;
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
    public class BeetlesTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Beetles; }
        }

        public override Func<object> IconGO
        {
            // Resolves the icon when the returned function is invoked, not when the property is
            // read.
            get { return () => { return AbstractMechanicNode<BeetleMechanicNode>.Instance.Beetle.gameObject; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            // Deferred LINQ query: the core's tokens are scanned each time the result is
            // enumerated, so it reflects the board at that moment.
            return Singleton<M3Core>.Instance.tokens.Values
                .Where(token => token["Beetle"] > 0)
                .Select(t => t.Point);
        }

        public override int CountTargets()
        {
            // Returns 0 when the core has no Beetles target.
            return GetFromCoreTargets(Type);
        }
    }
}
