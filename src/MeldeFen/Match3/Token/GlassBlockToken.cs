/*
 * Implements a fixed glass block on water that may carry a colored bobber, which is collected for
 * the bobbers puzzle target. A neighbour pop of the bobber's color pulls the block into the pop;
 * the block stays, sends a copy of the bobber flying to the target counter and clears its own.
 * After each completed move, a block holding a bobber counts moves, and from the second move on it
 * hands the bobber to a block without one, with a fade animation. Only the BobberColor setter
 * refreshes the sprite, so the backing field can run ahead of it during animations.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using MeldeFen.Match3.Mechanic.Token;
using TMPro;
using UnityEngine;

namespace MeldeFen.Match3.Token
{
    public class GlassBlockToken : AbstractToken, IHandlePageUpAndDown, ICanUpdateTarget, ICollectableMechanic
    {
        public tk2dSprite bobberSprite;

        /// <summary>
        /// All means no bobber and hides the sprite; None skips the move count, the pop reward and
        /// the neighbour match.
        /// </summary>
        private TokenColor bobberColor;

        private int moves;

        public TextMeshPro textMesh;

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        public override bool CanBeRemovedByThisPop
        {
            get { return false; }
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            // Only a popping neighbour of the bobber's color pulls the block into the pop set, but
            // the lily pad is refreshed for every neighbour pop.
            if (bobberColor != TokenColor.None && bobberColor == token.Color)
            {
                set.Add(this);
            }
            Core.Cells[Point].UpdateLillyPad();
        }
        public override void RunOnEditorInsert()
        {
            base.RunOnEditorInsert();
            // Guarded on None. A block inserted with any other color gets a random one, plays its
            // appear animation and registers the bobbers mechanic with at most three on the field.
            if (BobberColor != TokenColor.None)
            {
                BobberColor = AbstractColorToken.RandomColor();
                Appear();

                M3Core.Instance.AddJsonMechanic(this.PuzzleTargetType.ToString(), new Code.Json.JsonMechanic()
                {
                    Values = new Dictionary<string, int>() {{"maxOnField", 3}}
                }
                );
            }

        }
        private void OnEnable()
        {
            M3Core.Instance.MoveCompletedEvent += OnMoveCompleted;
            VisualPositionChangedEvent += UpdateVisual;
        }

        private void OnDisable()
        {
            M3Core.Instance.MoveCompletedEvent -= OnMoveCompleted;
            VisualPositionChangedEvent -= UpdateVisual;
        }



        /// <summary>
        /// The cell (or, before the first level loads, the board) can be missing while the token is not yet placed, so the lookup is guarded
        /// before the water and lily pad are redrawn.
        /// </summary>
        private void UpdateVisual(bool isupdateself, bool isupdatearound, RectPoint[] points)
        {
            if (Core.Cells != null && Core.Cells.ContainsKey(Point))
            {
                M3Core.Instance.UpdateWater();
                Core.Cells[Point].UpdateLillyPad();
            }
        }

        private void OnMoveCompleted(string source)
        {
            // Blocks without a colored bobber never count moves.
            if (bobberColor == TokenColor.None || !HasBobber)
            {
                return;
            }

            moves++;
            UpdateMovesText();

            // From the second move on, the bobber goes to the first block found without one. If
            // every block has one, the count keeps rising and the move is retried after each later
            // move.
            if (moves >= 2)
            {
                GlassBlockToken randomBlock = Core.tokens.Values.OfType<GlassBlockToken>().FirstOrDefault(t => !t.HasBobber);
                if (randomBlock != null)
                {
                    ChangeBobberPosition(randomBlock);
                }
            }
        }

        private void ChangeBobberPosition(GlassBlockToken randomBlock)
        {
            print(this.BobberColor + " goes to " + randomBlock.Point);
            // The backing fields are swapped at once so game logic sees the new owner immediately,
            // while the visible sprites change only in the callback after the fade-out.
            randomBlock.bobberColor = this.BobberColor;
            randomBlock.ResetMoves();
            this.bobberColor = TokenColor.All;
            this.ResetMoves();

            Sequence seq = DOTween.Sequence();
            seq.Append(this.bobberSprite.DOScale(0.3f * Vector3.one, 0.5f));
            seq.Join(this.bobberSprite.DOFade(0, 0.5f));

            // Calling the setters here applies the already swapped fields: this sprite is hidden,
            // and the target's sprite shows the moved color, starting invisible at zero scale.
            seq.AppendCallback(() =>
            {
                this.BobberColor = this.bobberColor;
                randomBlock.BobberColor = randomBlock.bobberColor;
                randomBlock.bobberSprite.scale = Vector3.zero;
                randomBlock.bobberSprite.SetAlpha(0);
            });

            seq.Append(randomBlock.bobberSprite.DOScale(Vector3.one, 0.5f));
            seq.Join(randomBlock.bobberSprite.DOFade(1, 0.5f));

            // Also reset when the sequence ends, so moves completed during the one-second
            // animation do not count toward the next hop.
            seq.OnKill(randomBlock.ResetMoves);
        }

        public void Appear()
        {
            this.bobberSprite.scale = Vector3.zero;
            this.bobberSprite.SetAlpha(0);

            var seq = DOTween.Sequence();
            seq.Append(this.bobberSprite.DOScale(Vector3.one, 0.5f));
            seq.Join(this.bobberSprite.DOFade(1, 0.5f));
        }

        private void ResetMoves()
        {
            this.moves = 0;
            this.UpdateMovesText();
        }

        private void UpdateMovesText()
        {
            this.textMesh.text = this.moves.ToString();
        }

        public override void Clear()
        {
            base.Clear();
            ResetMoves();
        }

        protected override void OnPop()
        {
            // The color is cleared to All before the flight, so the reward is counted once and a
            // later pop sees no bobber.
            if (this.bobberColor != TokenColor.None && HasBobber)
            {
                // Create copy of the bobber sprite and move up. On kill remove it from scene.
                Transform bobberClone = Core.Pool.Spawn(WaterMechanicNode.Instance.Bobber);
                bobberClone.GetComponent<tk2dSprite>().SetSprite(this.bobberSprite.spriteId);
                bobberClone.position = this.bobberSprite.transform.position;

                this.BobberColor = TokenColor.All;

                Core.SoundController.Play(CellMechanicNode.Instance.SavedBlackieSound);

                Core.PuzzleValues.IncTarget(this.PuzzleTargetType, TokenColor.All);

                var seq = DOTween.Sequence();

                seq.OnKill(() =>
                {
                    Core.Pool.Despawn(bobberClone);
                });
                // The copy rises 150 units over 0.5 seconds, then flies to the bobbers counter
                // over one second, and returns to the pool when the sequence ends.
                seq.Append(bobberClone.DOLocalMove(bobberClone.localPosition + Vector3.up * 150, 0.5f, false));

                var targetForFlight = Core.GetFlightTarget(this.PuzzleTargetType, TokenColor.All);
                seq.Append(bobberClone.DOMove(targetForFlight, 1f).SetEase(Ease.InQuad));
            }
        }
        #region UpdateTarget


        public TokenColor BobberColor
        {
            get { return bobberColor; }
            set
            {
                bobberColor = value;
                bobberSprite.gameObject.SetActive(bobberColor != TokenColor.All);
                if (bobberColor != TokenColor.None)
                    bobberSprite.SetSprite("FishingCork_" + bobberColor);
            }
        }
        #endregion


        #region IHandlePageUpAndDown

        public void OnPageUp()
        {
            // Paging up from orange removes the bobber and returns without updating the target or
            // registering the mechanic.
            if (BobberColor == TokenColor.Orange)
            {
                BobberColor = TokenColor.All;
                return;
            }
            BobberColor = BobberColor.ShiftColorBy(1);
            UpdateTarget();

            if(HasBobber)
                M3Core.Instance.AddJsonMechanic(this.PuzzleTargetType.ToString(), new Code.Json.JsonMechanic()
                {
                    Values = new Dictionary<string, int>() {{"maxOnField", 3}}
                }
                );
        }

        public void OnPageDown()
        {
            BobberColor = BobberColor.ShiftColorBy(-1);
            UpdateTarget();
        }

        #endregion

        #region json
        protected override void LoadArgsImpl(JsonArgs args)
        {
            if (args == null || args.ints.IsEmpty())
            {
                return;
            }
            if (args.ints.ContainsKey("bobberColor"))
            {
                BobberColor = (TokenColor)args.ints["bobberColor"];
            }
        }

        public override JsonArgs GetArgs()
        {
            JsonArgs args = base.GetArgs();
            // Blocks whose color is None write no key, and loading leaves the color untouched when
            // the key is absent.
            if (BobberColor != TokenColor.None)
            {
                args.ints.Add("bobberColor", (int)BobberColor);
            }
            return args;
        }
        #endregion
        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(this.PuzzleTargetType, true, true, this.CanChangeCollectableNumber);
        }

        public bool CanChangeCollectableNumber
        {
            get { return true;}
        }

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.Bobbers; }
        }


        public bool HasBobber
        {
            // Checks only for All, so a None color still counts as carrying a bobber.
            get { return this.BobberColor != TokenColor.All; }
        }

        #region FullRewind
        public void AddBobber()
        {
            // Uses the same random color and appear animation as an editor insert, but does not
            // register the mechanic.
            this.BobberColor = AbstractColorToken.RandomColor();
            this.Appear();
        }
        #endregion
    }
}
