/*
 * Base for targets whose remaining instances are tokens of type T in the core's token map. It
 * supplies GetTargetPoints as one point per such token and leaves type, icon and counting to the
 * subclasses.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    /// <summary>
    /// Targets with instances in core tokens.
    /// </summary>
    public abstract class TokensOfTypeTarget<T> : PuzzleTargetInst where T : AbstractToken
    {
        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<T>().Select(t => t.Point);
        }
    }
}
