/*
 * Honey token that spreads across the board and has to be cleared as a puzzle target. Any pop next
 * to it pops it as well. A honey with IntValue 1 only loses its bubbles on the first pop and is
 * removed once IntValue is 0. On Activate, one randomly chosen free honey token grows into one
 * adjacent cell, eating a free SimpleToken, or an empty visible cell when the level's allowEmpty
 * value is above 0. Activate skips spreading once when a honey was popped since the last
 * activation (the shared HoneyController.KilledHoney flag) or when this token just came from a
 * jar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using JetBrains.Annotations;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    [UsedImplicitly]
    public class HoneyToken : HoneyLikeToken,
        IActivatableMechanic, ICollectableMechanic, ICanUpdateTarget,
        ICanChangeLevelMechanic
    {
        public AudioClip Splash;
        public AudioClip Step;
        public tk2dSprite bubblesSprite;
        private int _intValue;

        /// <summary>
        /// Set when the token arrives from a jar. The next Activate only raises the visual-position
        /// event, clears the flag and returns without spreading.
        /// </summary>
        internal bool justFromJar;

        public int IntValue {
            get {
                return _intValue;
            }
            set {
                _intValue = value;
                // Bubbles show only while the value is above 0. Random.Range with int bounds
                // excludes the upper one, so each write picks GooBubbles1, GooBubbles2 or
                // GooBubbles3.
                bubblesSprite.gameObject.SetActive(_intValue > 0);
                bubblesSprite.SetSprite("GooBubbles" + UnityEngine.Random.Range(1, 4));
            }
        }

        public int ValuesLimit {
            get { return 2; }
        }

        public override bool IsInteractive {
            get { return false; }
        }

        public override bool IsFixed {
            get { return true; }
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            // Whatever the neighbour is, its pop pulls this honey into the pop set.
            set.Add(this);
        }

        public override bool CanBeRemovedByThisPop {
			// A honey with bubbles survives one pop: OnPop lowers IntValue from 1 to 0, and the
			// next pop removes it.
			get { return IntValue <= 0; }
		}

		protected override void OnPop() {
			if ( IntValue > 0 ) {
				IntValue = Mathf.Clamp( IntValue - 1, 0, 1 );
			}
            // Marks that honey was hit, so the next Activate clears this flag and skips spreading
            // once.
            HoneyController.KilledHoney = true;
			this.Core.SoundController.Play( Splash );
			ShowDebrisTween( GooMechanicNode.Instance.Debris );
		}

        private void OnEnable() {
			OnRemovedFromModelEvent += OnRemove;
			VisualPositionChangedEvent += UpdateVisual;
		}

        private void OnDisable()
        {
            OnRemovedFromModelEvent -= OnRemove;
            VisualPositionChangedEvent -= UpdateVisual;
        }

        public override void Init( M3Core m3CoreArg )
        {
            // Registers allowEmpty with a default of 0, so honey eats only tokens unless a level
            // raises the value.
            this.Core.AddJsonMechanic(GetType().Name, new Json.JsonMechanic
            {
                Values = new Dictionary<string, int>
                {
                    {"allowEmpty", 0}
                }
            });
        }

        private void OnRemove()
        {
            // Refreshes the honey target count and its view when this token leaves the model, then
            // calls UpdateGoo.
            M3EditorUtils.UpdateTarget(PuzzleTargetType, false, false, false);
            Core.UpdateTargetsView();
            UpdateGoo();
        }

        public void Activate() {
            if ( justFromJar ) {
                OnVisualPositionChangedEvent(true, true, null);
                justFromJar = false;
                return;
            }
			if ( HoneyController.KilledHoney ) {
				HoneyController.KilledHoney = false;
				return;
			}
            // The spread is global: IncHoney chooses among all free honey tokens on the board, not
            // only this one.
            IncHoney();
        }

        private bool ActivateHoney()
        {
            // Directions are tried in order and the first qualifying cell is taken, so at most one
            // cell is eaten per call. Returns false when no neighbour qualifies.
            foreach (var direction in CellController.BorderDirections)
            {
                var dst = Point + direction;
                AbstractToken targetToken;
                Core.tokens.TryGetValue(dst, out targetToken);

                if (IsTokenEatableByHoney(targetToken, dst))
                {
                    EatTokenWithHoney(dst);
                    return true;
                }

                CellController cellController;
                Core.Cells.TryGetValue(dst, out cellController);

                // Read once per direction. A value of 0 or less means empty cells are never taken.
                bool allowEmpty = Core.GetMechanicValue<HoneyToken>("allowEmpty") > 0;
                if (cellController != null && cellController.IsVisible && cellController.Token == null && allowEmpty)
                {
                    EatEmptyCellWithHoney(dst);
                    return true;
                }

            }

            return false;
        }

        public static void EatTokenWithHoney(RectPoint p)
        {
            // Removes whatever stands at p, then places a new honey token there.
            M3Core.Instance.RemoveByPoint(p);
            EatEmptyCellWithHoney(p);
        }

        public static bool IsTokenEatableByHoney(AbstractToken token, RectPoint p)
        {
            // Short-circuiting means Cells[p] is read only when a free SimpleToken is present. A
            // cell carrying an ArrowCell mechanic protects its token.
            return token != null && token.IsFree && token is SimpleToken &&
                              !M3Core.Instance.Cells[p].ContainsMechanic("ArrowCell");
        }

        private static void EatEmptyCellWithHoney(RectPoint p)
        {
            // The prefab is looked up by name, and the cast expects it to produce a HoneyToken.
            var goo = (HoneyToken)M3Core.Instance.AddByPoint(p, M3Prefabs.Instance.GetTokenByName("HoneyToken"));
            goo.UpdateGoo();

            M3Core.Instance.SoundController.Play(GooMechanicNode.Instance.Step, 1f);
        }

		private void IncHoney()
		{
            // Only free honey can spread. An empty list means nothing grows this activation.
            var toks = Core.tokens.Values.OfType<HoneyToken>().Where(t => t.IsFree).ToList();
			if (toks.IsEmpty()) {
				return;
			}
            // Shuffling makes the grower random. The loop stops at the first token that eats a
            // cell.
            toks.Shuffle();

            foreach (var t in toks)
            {
                if (t.ActivateHoney())
                {
                    break;
                }
            }

            M3EditorUtils.UpdateTarget(PuzzleTargetType, false, false, false);
		}

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.Honey; }
        }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, false, true, false);
        }

        public bool CanChangeCollectableNumber
        {
            get { return false; }
        }

        public override JsonArgs GetArgs()
        {
            JsonArgs jsonArgs = base.GetArgs();

            jsonArgs.ints.Add("Level", IntValue);

            return jsonArgs;
        }

        protected override void LoadArgsImpl(JsonArgs args)
        {
            // With no args or no ints, the current IntValue is kept. A missing "Level" key reads
            // as 0, and any stored value is clamped to 0..1.
            if (args == null || args.ints.IsEmpty() )
            {
                return;
            }

            int intValue;
            args.ints.TryGetValue("Level", out intValue);
            IntValue = Mathf.Clamp(intValue, 0, 1);
        }

        public override void Clear()
        {
            base.Clear();
            // Resetting IntValue also hides the bubbles sprite.
            IntValue = 0;
        }
    }
}
