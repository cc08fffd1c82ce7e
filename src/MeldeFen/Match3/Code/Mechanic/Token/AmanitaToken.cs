/*
 * Models a fixed, non-interactive board token with two views, a top and an upside-down one; its
 * state is whichever of the two GameObjects is active. A neighbour's pop adds it to the pop set.
 * Popping it while it shows the top flips it, shows debris, plays the nut crack sound and calls
 * AmanitaMechanicNode.OnMoveCompleted; popping it while upside-down changes nothing. The state is
 * saved and loaded as the "Level" arg: 2 for top, 1 otherwise.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token {
	public class AmanitaToken : AbstractToken, ICanChangeLevelMechanic, IHaveExplicitMinValue {
		public override bool IsFixed => true;
		public override bool IsInteractive => false;
		
		public GameObject top;
		public GameObject upsideDown;

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set) {
			set.Add(this);
		}

		public override bool CanBeRemovedByThisPop => false;

		protected override void OnPop() {
			if (IsTop) {
				SetView(false);
				ShowDebrisTween(AmanitaMechanicNode.Instance
					.Debris);
				Core.SoundController.Play(NutMechanicNode
					.Instance.NutCrackSound);
				AmanitaMechanicNode.OnMoveCompleted(string.Empty);				
			}
		}

		private void SetView(bool isTop) {
			top.SetActive(isTop);
			upsideDown.SetActive(!isTop);
		}

		protected override void LoadArgsImpl(JsonArgs args) {
			if (args != null && args.ints.ContainsKey("Level")) {
				// Any Level other than 2, such as 1, loads the upside-down view; without the key
				// the current view is kept.
				SetView(args.ints["Level"] == 2);
			}
		}

		public override JsonArgs GetArgs() {
			JsonArgs args = base.GetArgs();
			args.ints.Add("Level", IsTop ? 2 : 1);
			return args;
		}

		private bool IsTop => top.activeSelf;

		public override void Clear() {
			base.Clear();
			SetView(true);
		}

		public int IntValue {
			get {
				return IsTop ? 2 : 1;
			}
			set {
				SetView(IntValue + value == 2);
			}
		}

		public int ValuesLimit => 3;
		public int MinValue => 1;
	}
}
