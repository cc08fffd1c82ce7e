/*
 * Collectable cone that joins every neighbouring pop without checking IsFree. Each pop plays a
 * crack sound and wood debris, counts one Cones target and refreshes the target display.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
	public class ConeToken : AbstractToken, ICollectableMechanic, IClampedCollectable
	{
		public ConeToken() { }

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
			set.Add(this);
		}

		protected override void OnPop()
		{
			Core.SoundController.Play(ConeMechanicNode.Instance.CrackSound);
			ShowDebrisTween(ConeMechanicNode.Instance.WoodDebris);
			Core.PuzzleValues.IncTarget(PuzzleTargetType.Cones, TokenColor.All, 1);
			Core.UpdateTargetsView();
		}

		public override void Init(M3Core m3CoreArg)
		{
			base.Init(m3CoreArg);
			InitWithFrequencySetting();
		}

		public PuzzleTargetType PuzzleTargetType
		{
			get { return PuzzleTargetType.Cones; }
		}

		public int[] GetClampRange()
		{
			// The Cones target cannot be set below the number of cones already on the board.
			return new[] { Core.tokens.Values.OfType<ConeToken>().Count(), int.MaxValue };
		}
	}
}
