/*
 * Treasure cell mechanic that keeps the pooled treasure view in step with the level, resets the
 * direction to 0 when the level is 0, and refreshes every treasure through TreasureController.
 * When revealed, it adds one to the treasure puzzle target and plays a DOTween sequence. The
 * treasure grows, moves toward the camera and straightens, then fades while rising, and the level
 * drops to 0 once the sequence completes.
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public class TreasureCellIntMechanic : TreasureCellIntMechanicBase
    {
        public TreasureCellIntMechanic(CellController cell) : base(cell)
        {
        }

        public override string MechanicKey
        {
            get { return MECH.TreasureCell; }
        }

        protected override void UpdateMechanicView()
        {
            CoverCellIntMechanic.UpdateCoverView(Cell, "treasure", IntValue, TreasureMechanicNode.Instance.Treasures, t =>
            {
                // Undoes the fade and Sprite rotation that OnRevealed applies, so a reused view
                // starts visible and upright.
                var spr = t.GetComponentInChildren<tk2dSprite>();
                spr.SetAlpha(1f);
                t.Find("Sprite").SetRotationZ(0);
            });
            if (IntValue == 0)
            {
                TreasureDirection = 0;
            }

            M3Core.Instance.TreasureController.UpdateAll();
        }

        public override void OnRevealed()
        {
            M3Core.Instance.PuzzleValues.IncTarget(PuzzleTargetType.Treasures, TokenColor.All, 1);
            var treasure = GetTreasure();

            var spr = treasure.GetComponentInChildren<tk2dSprite>();

            Sequence seq = DOTween.Sequence();
            // Levels 1 and 2 grow to 1.7, level 3 and above to 1.1.
            var s = IntValue < 3 ? 1.7f : 1.1f;
            seq.Join(treasure.DOScale(new Vector3(s, s, 1), 1.4f));
            seq.Join(treasure.DOMoveZ(-10, 1.4f));
            seq.Join(treasure.Find("Sprite").DORotate(new Vector3(0, 0), 1.4f));
            seq.Append(spr.DOFade(0, 0.5f));
            seq.Join(treasure.DOBlendableMoveBy(new Vector3(0, 200), 0.5f));

            var cell = this;
            // The level reset runs only after the fade has finished.
            seq.OnComplete(() => cell.IntValue = 0);
        }

        /// <summary>
        /// North, East, South, West for indices 0 to 3.
        /// </summary>
        public static readonly RectPoint[] TreasureDirections =
        {
            RectPoint.North, RectPoint.East, RectPoint.South, RectPoint.West
        };
    }
}
