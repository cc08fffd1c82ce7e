/*
 * Grass target whose board points come from the GrassToken instances in the core's token map,
 * through TokensOfTypeTarget. The remaining count is read from the core's recorded targets for the
 * Grass type, not by counting tokens.
 */
using System;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class GrassTarget : TokensOfTypeTarget<GrassToken>
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.Grass; } }

        public override Func<object> IconGO
        {
            get { return () => { return GrassMechanicNode.Instance.GrassToken.gameObject; }; }
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }
    }
}
