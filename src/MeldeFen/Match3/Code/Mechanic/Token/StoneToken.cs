/*
 * A fixed rock cell that only breaks under pickaxes, smart rockets or hosts that can destroy
 * stone. IntValue 1 adds a chain, and one effective pop removes it; the next effective pop cracks
 * the rock and marks it popped. If the rock carries the BombMatch4 flag, a BombMatch4 token is
 * placed at its point when the popped rock leaves the model. Level and the flag are saved as JSON
 * ints, and page up and page down toggle the flag in the editor.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class StoneToken : AbstractToken, IHandlePageUpAndDown, ICanChangeLevelMechanic
    {
        public GameObject bombMatch4Mark;
        public tk2dSprite chainSprite;
        public Transform bombPocket;

        private int _intValue;
        private int _bombMatch4;
        private bool _poppped;

        public int IntValue
        {
            get
            {
                return _intValue;
            }
            set
            {
                _intValue = value;
                UpdateView();
            }
        }

        public int ValuesLimit
        {
            get { return 2; }
        }

        /// <summary>
        /// Subscribing on enable and unsubscribing on disable keeps one handler attached per enable
        /// cycle.
        /// </summary>
        private void OnEnable()
        {
            OnRemovedFromModelEvent += RemovedFromModel;
        }

        private void OnDisable()
        {
            OnRemovedFromModelEvent -= RemovedFromModel;
        }

        private void RemovedFromModel()
        {
            // Only a cracking pop sets _poppped, so if the rock is removed for any other reason,
            // no bomb is spawned.
            if (_poppped && _bombMatch4 > 0)
            {
                Core.AddByPoint<BombMatch4>(Point);
            }
        }

        private void UpdateView()
        {
            // The chain shows while IntValue is above 0, and the bomb pocket shows only once the
            // chain is gone.
            chainSprite.gameObject.SetActive(_intValue > 0);
            bombPocket.gameObject.SetActive(_intValue == 0 && _bombMatch4 > 0);
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

		public override void Clear()
		{
			base.Clear();

			IntValue = 0;
            BombMatch4 = 0;
            _poppped = false;
            // Random.Range with int arguments excludes the upper bound, so the sprite is one of
            // RockCell1 to RockCell3.
            sprite.SetSprite("RockCell" + UnityEngine.Random.Range(1, 4));
		}

        public override bool CanBeRemovedByThisPop
		{
			get
			{
                // Removal needs both an effective source and no chain left, so a chained rock
                // survives the pop.
                return IsEffective && IntValue <= 0;
			}
		}

        private bool IsEffective
        {
            get
            {
                return PopContext.byPickaxe || 
                       PopContext.bySmartRocket ||
                       PopContext.host != null && PopContext.host.CanDestroyStone;
            }
        }

        public int BombMatch4
        {
            get
            {
                return _bombMatch4;
            }
            set
            {
                _bombMatch4 = value;
                bombMatch4Mark.SetActive(_bombMatch4 > 0);
            }
        }

        protected override void OnPop()
        {
            if (IsEffective)
            {
                if (IntValue > 0)
                {
                    // The clamp keeps IntValue within 0..1, the same range LoadArgsImpl allows.
                    IntValue = Mathf.Clamp(IntValue - 1, 0, 1);
                }
                else
                {
                    _poppped = true;
                    Core.SoundController.Play(StoneMechanicNode.Instance.StoneCrack);
                    ShowDebrisTween(StoneMechanicNode.Instance.RockDebris);
                }
            }
        }

        public override Assets.Scripts.Json.JsonArgs GetArgs()
        {
            var args = base.GetArgs();

            args.ints.Add("Level", IntValue);

            // The flag is written only when it is set, always as 1, so an absent key means no
            // bomb.
            if (BombMatch4 > 0)
            {
                args.ints.Add("BombMatch4", 1);
            }

            return args;
        }

        protected override void LoadArgsImpl(Assets.Scripts.Json.JsonArgs args)
        {

            if (args != null && !args.ints.IsEmpty())
            {
                int level;
                args.ints.TryGetValue("Level", out level);
                IntValue = Mathf.Clamp(level, 0, 1);

                int bombMatch4;
                args.ints.TryGetValue("BombMatch4", out bombMatch4);
                BombMatch4 = bombMatch4;
            }

        }

        public void OnPageUp()
        {
            // Both keys toggle the flag between 0 and 1: (0+1)%2 is 1 and (1+1)%2 is 0.
            BombMatch4 = (BombMatch4 + 1) % 2;
        }

        public void OnPageDown()
        {
            BombMatch4 = (BombMatch4 + 1) % 2;
        }
    }
}
