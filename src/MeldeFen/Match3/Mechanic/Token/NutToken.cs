using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Core;
using UnityEngine;

namespace MeldeFen.Match3.Mechanic.Token
{
	/// <summary>
	/// Nut piece using the nut node's sprites and sound; one hit per look.
	/// </summary>
	public class NutToken : AbstractNutToken
	{
		protected override Transform[] Nuts {
			get { return NutMechanicNode.Instance.Nuts; }
		}

		protected override Transform Nut {
			get { return NutMechanicNode.Instance.Nut; }
		}

		protected override AudioClip NutCrackSound {
			get { return NutMechanicNode.Instance.NutCrackSound; }
		}

		protected override int Max {
			get { return NutMechanicNode.Instance.Nuts.Length; }
		}

		public override PuzzleTargetType PuzzleTargetType {
			get { return PuzzleTargetType.Nuts; }
		}
	}
}
