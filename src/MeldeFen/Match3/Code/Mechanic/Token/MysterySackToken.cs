using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	/// <summary>
	/// Sack that falls in with the other pieces (by its frequency setting) and is collected for the
	/// MysterySacks goal when a neighbouring pop or a blast reaches it.
	/// </summary>
	public class MysterySackToken : AbstractToken, ICollectableMechanic
	{
		public PuzzleTargetType PuzzleTargetType {
			get { return PuzzleTargetType.MysterySacks; }
		}

		public override void Init(M3Core m3CoreArg)
		{
			base.Init(m3CoreArg);
			InitWithFrequencySetting();
		}

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
			if (IsFree) {
				set.Add(this);
			}
		}

		protected override void OnPop()
		{
			base.OnPop();
			Core.SoundController.Play(CellMechanicNode.Instance.SavedBlackieSound);
			Core.PuzzleValues.IncTarget(PuzzleTargetType.MysterySacks, TokenColor.All, 1);
		}
	}
}
