/*
 * Fixed, non-interactive collectable that no pop removes. It reports the DogBone puzzle target,
 * does not let its collectable number be changed, and refreshes that target through
 * M3EditorUtils.UpdateTarget with both flags set.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class DogBoneToken : AbstractToken, ICanUpdateTarget, ICollectableMechanic
	{
		public DogBoneToken() { }
		
		public override bool CanBeRemovedByThisPop
		{
			get { return false; }
		}

		public override bool IsInteractive
		{
			get { return false; }
		}

		public override bool IsFixed
		{
			get { return true; }
		}
		
		public PuzzleTargetType PuzzleTargetType
		{
			get { return PuzzleTargetType.DogBone; }
		}

		public void UpdateTarget()
		{
			M3EditorUtils.UpdateTarget(PuzzleTargetType, true, true);
		}

		public bool CanChangeCollectableNumber
		{
			get { return false; }
		}
	}
}
