/*
 * Defines the BombMatch7 objective on TokensOfTypeTarget<BombMatch7>; the remaining count is
 * fetched from GetFromCoreTargets with this target's Type instead of a token scan.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class BombsMatch7Target : TokensOfTypeTarget<BombMatch7>
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.BombsMatch7; }
        }

        /// <summary>
        /// Hands back the BombMatch7 member itself, with no gameObject step.
        /// </summary>
        public override System.Func<object> IconGO
        {
            get
            {
                return () => ClassicM3MechanicNode.Instance.BombMatch7;
            }
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }
    }
}
