/*
 * A fixed, non-interactive sculpture that only reacts to effective pops, which come from a
 * pickaxe, a smart rocket, a double rainbow or a host that can destroy stone. Each effective pop
 * lowers Level by one, and a pop at Level 0 counts one Sculptures target. Level drives the sprite
 * through its setter and is saved under "SculptureLevel".
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class SculptureToken : AbstractToken, ICanUpdateTarget, ICollectableMechanic
	{

		private int _level;

		public override bool IsInteractive
		{
			get
			{
				return false;
			}
		}

		public override bool IsFixed
		{
			get
			{
				return true;
			}
		}

		public int Level
		{
			get
			{
				return _level;
			}
			set
			{
				_level = value;
				UpdateView();
			}
		}

		/// <summary>
		/// Maps Level to a sprite name in reverse order, so Level 0 shows RockOwl3 and Level 2
		/// shows RockOwl1.
		/// </summary>
		private void UpdateView()
		{
			sprite.SetSprite("RockOwl" + (3 - _level));
		}

		public override void Clear()
		{
			base.Clear();

			Level = 0;
		}

		public override JsonArgs GetArgs()
		{
			JsonArgs args = base.GetArgs();

			args.ints.Add("SculptureLevel", Level);

			return args;
		}

		protected override void LoadArgsImpl(JsonArgs args)
		{
			Level = Mathf.Clamp(Level, 1, 3);

			// With no args or an empty int map, Level keeps the clamped value from the line above.
			// If the key is absent, newLevel is whatever TryGetValue leaves in the out parameter.
			if (args != null && !args.ints.IsEmpty())
			{
				int newLevel;
				args.ints.TryGetValue("SculptureLevel", out newLevel);
				Level = newLevel;
			}

		}

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType);
        }

        public bool CanChangeCollectableNumber
        {
            get { return false; }
        }

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.Sculptures; }
        }

        public override bool CanBeRemovedByThisPop
        {
            // Only a sculpture already at Level 0 may leave the board. At higher levels it stays
            // and loses one level in OnPop.
            get
            {
                return Level <= 0;
            }
        }

        protected override void OnPop()
        {
            // Ordinary match pops fall through here and change nothing; only these sources crack
            // the sculpture.
            var effectivePops = PopContext.byPickaxe ||
                                PopContext.bySmartRocket ||
                                PopContext.isDoubleRainbow ||
                                PopContext.host != null && PopContext.host.CanDestroyStone;
            if (!effectivePops)
                return;

            Core.SoundController.Play(StoneMechanicNode.Instance.StoneCrack);
            ShowDebrisTween(StoneMechanicNode.Instance.RockDebris);

            // Starting at Level 2, it takes three effective pops: 2 to 1, 1 to 0, and the third
            // counts the target.
            if (Level > 0)
            {
                Level -= 1;
                Core.SoundController.Play(NutMechanicNode.Instance.NutCrackSound);
            }
            else
            {
                Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All);
                Core.UpdateTargetsView();
                Core.SoundController.Play(CellMechanicNode.Instance.SavedBlackieSound);
            }

        }

	    public override void OnShiftPlus()
	    {
	        // Editor shortcuts step Level within 0..2, the range that maps to RockOwl3 through
	        // RockOwl1.
	        Level = Mathf.Clamp(Level + 1, 0, 2);
	    }

	    public override void OnShiftMinus()
	    {
            Level = Mathf.Clamp(Level - 1, 0, 2);
	    }
	}
}
