/*
 * Jam jar target whose board points cover only filled JamJarToken instances, while CountTargets
 * counts every JamJarToken whatever its fill state. With 4 jars of which 1 is filled, it reports 4
 * remaining but yields a single point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class JamJarTarget : PuzzleTargetInst
    {
        public override PuzzleTargetType Type{ get { return PuzzleTargetType.JamJar; } }

        public override Func<object> IconGO
        {
            get { return () => { return JamJarMechanicNode.Instance.Token; }; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints()
        {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<JamJarToken>().Where(token => token.IsFilled).Select(t => t.Point);
        }

        public override int CountTargets()
        {
            return this.Core.tokens.Values.OfType<JamJarToken>().Count();
        }
    }
}
