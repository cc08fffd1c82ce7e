/*
 * Defines the countdown-token objective via TokensOfTypeTarget<CountdownToken>, showing
 * CountdownMechanicNode's token gameObject as its icon and asking GetFromCoreTargets, with this
 * Type, for the remaining count.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class CountdownTokensTarget : TokensOfTypeTarget<CountdownToken>
    {
        public override PuzzleTargetType Type
        {
            get { return PuzzleTargetType.CountdownTokens; }
        }

        public override System.Func<object> IconGO
        {
            get
            {
                return () => CountdownMechanicNode.Instance.Token.gameObject;
            }
        }

        public override int CountTargets()
        {
            return GetFromCoreTargets(Type);
        }
    }
}
