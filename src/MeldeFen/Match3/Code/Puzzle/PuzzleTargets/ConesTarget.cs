/*
 * Sets the cone objective on top of TokensOfTypeTarget<ConeToken>; the icon delegate yields the
 * cone token's gameObject, and the remaining count comes from GetFromCoreTargets keyed by
 * PuzzleTargetType.Cones.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class ConesTarget : TokensOfTypeTarget<ConeToken>
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.Cones; }
        }

        public override System.Func<object> IconGO
        {
            get
            {
                return () => ConeMechanicNode.Instance.Token.gameObject;
            }
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }
    }
}
