/*
 * Defines the coconut variant of the nut token. It is interactive, takes its nut transforms and
 * crack sound from CocosNutMechanicNode, returns 2 for Max, and counts toward the Coconuts puzzle
 * target.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Core;
using MeldeFen.Match3.Token;
using UnityEngine;

namespace MeldeFen.Match3.Mechanic.Token
{
    public class CocosNutToken : AbstractNutToken
    {
        public override bool IsInteractive => true;

        protected override Transform[] Nuts
        {
            get { return CocosNutMechanicNode.Instance.Nuts; }
        }

        protected override Transform Nut
        {
            get { return CocosNutMechanicNode.Instance.Nut; }
        }

        protected override AudioClip NutCrackSound
        {
            get { return CocosNutMechanicNode.Instance.NutCrackSound; }
        }

        protected override int Max
        {
            get { return 2; }
        }

        public override PuzzleTargetType PuzzleTargetType => PuzzleTargetType.Coconuts;
    }
}
