/*
 * Ice cube obstacle that takes two pops to break and can carry a BombMatch4. Level starts at 1 and
 * selects the sprite. The first pop only lowers Level to 0; after that, a neighbouring pop pulls
 * the cube into the pop set and CanBeRemovedByThisPop allows removal. The breaking pop sets
 * _poppped, plays the crack sound and debris, and counts the IceCubes target. If the cube then
 * leaves the model with BombMatch4 above 0, a BombMatch4 token is added at its point.
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions.Algorithms;
using JetBrains.Annotations;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    [UsedImplicitly]
    public class IceCubeToken : AbstractToken,
        ICollectableMechanic, ICanUpdateTarget, IHandlePageUpAndDown
    {
        public GameObject bombMatch4Mark;
        private int _level = 1;
        private int _bombMatch4;
        private bool _poppped;

        private int Level
        {
            get { return _level; }
            set
            {
                _level = value;
                UpdateView();
            }
        }

        public int BombMatch4
        {
            get { return _bombMatch4; }
            set
            {
                _bombMatch4 = value;
                bombMatch4Mark.SetActive(_bombMatch4 > 0);
            }
        }

		private void OnEnable()
        {
            OnRemovedFromModelEvent += RemovedFromModel;
        }

		private void OnDisable() {
			OnRemovedFromModelEvent -= RemovedFromModel;
		}

		private void RemovedFromModel() {
			// Only a cube broken by its own final pop spawns the bomb. Removal while _poppped is
			// false leaves nothing behind.
			if ( _poppped && _bombMatch4 > 0) {
				Core.AddByPoint<BombMatch4>(Point);
			}
		}

        private void UpdateView()
        {
            // Level indexes the name array: 1 shows "Ice1" and 0 shows "Ice". Only these two
            // values are valid indexes.
            sprite.SetSprite(new[] { "Ice", "Ice1"}[Level]);
        }

        public override bool IsInteractive {
            get { return false; }
        }

        public override void Clear()
        {
            // Each setter refreshes its visual, so this also restores the "Ice1" sprite and hides
            // the bomb mark.
            Level = 1;
            BombMatch4 = 0;
            _poppped = false;
        }

        public override bool CanBeRemovedByThisPop {
            get { return Level <= 0; }
        }

        protected override void OnNeighbourPop(AbstractToken token, System.Collections.Generic.HashSet<AbstractToken> set)
        {
            // Only a cube whose first layer is already gone is pulled in by a neighbouring pop.
            if ( Level == 0 ) { 
                set.Add(this);
            }
        }

		protected override void OnPop() {
			if ( Level > 0 ) {
				Level--;
				return;
			}
			_poppped = true;
			Core.SoundController.Play( StoneMechanicNode.Instance.StoneCrack );
			ShowDebrisTween( IceMechanicNode.Instance.DebrisIce );
			Core.PuzzleValues.IncTarget( PuzzleTargetType, TokenColor.All );
		}

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.IceCubes; } 
        }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, false, true, false);
        }

        public bool CanChangeCollectableNumber
        {
            get { return false; }
        }

        public void OnPageUp()
        {
            // Toggles between 0 and 1: (0+1)%2=1 and (1+1)%2=0.
            BombMatch4 = (BombMatch4 + 1) % 2;
        }

        public void OnPageDown() {
            // Gives 1 to 0, and 0 to -1. The mark and GetArgs both test for a value above 0, so -1
            // counts as no bomb.
            BombMatch4 = (BombMatch4 - 1) % 2;
        }

        public override JsonArgs GetArgs()
        {
            JsonArgs jsonArgs = base.GetArgs();

            if (BombMatch4 > 0)
            {
                // Only a set bomb is written, so a cube without one saves no BombMatch4 key.
                jsonArgs.ints.Add("BombMatch4", 1);
            }

            return jsonArgs;
        }

        protected override void LoadArgsImpl(JsonArgs args)
        {
            // Empty args keep the current bomb flag. A missing key reads as 0 and hides the mark.
            if (args == null || args.ints.IsEmpty() )
            {
                return;
            }

            int bombMath4;
            args.ints.TryGetValue("BombMatch4", out bombMath4);

            BombMatch4 = bombMath4;
        }
    }
}
