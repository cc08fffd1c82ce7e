/*
 * Shared base for treasure cell mechanics: a level-driven treasure view whose rotation is a
 * direction index from 0 to 3, saved under "treasureDirection". The constructor subscribes to the
 * cell's toolbar tile event and Clear unsubscribes. GetTreasurePoints turns the level and
 * direction into the block of points the treasure occupies. Editor toolbar buttons change
 * CoverCell levels across the whole board.
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mock._2018;
using MeldeFen.Match3.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public abstract class TreasureCellIntMechanicBase : AbstractCellIntMechanic, ICanChangeLevelMechanic
    {
        public abstract void OnRevealed();

        public TreasureCellIntMechanicBase(CellController cell) : base(cell)
        {
            cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
        }

        public override int ValuesLimit
        {
            // One value per treasure view, plus one.
            get { return TreasureMechanicNode.Instance.Treasures.Length + 1; }
        }
        
        private int _treasureDirection;

        public int TreasureDirection
        {
            get { return _treasureDirection; }
            set
            {
                // Each assignment rotates the existing view at once.
                _treasureDirection = value;
                UpdateTreasure();
            }
        }

        public override void OnSelectedInToolbar()
        {
            AddGrassButtons(M3UIController.Instance.MechanicTools);
        }

        /// <summary>
        /// Adds two buttons that raise or lower the CoverCell level by one on the whole board, then
        /// notify the editor once.
        /// </summary>
        public static void AddGrassButtons(MechanicTools mechanicTools)
        {
            mechanicTools.AddOne().Init("Трава +1", () =>
            {
                foreach (var cell in M3Core.Instance.Cells.Values)
                {
                    // Invisible cells and cells with an ArrowCell level are skipped.
                    if (!cell.IsVisible || cell[MECH.ArrowCell] > 0)
                        continue;

                    M3Core.Instance.ChangeLevel((ICanChangeLevelMechanic) cell.GetMechanic(MECH.CoverCell), 1, cell);
                }

                M3Core.Instance.EditorUtils.OnChange();
            });
            
            mechanicTools.AddOne().Init("Трава -1", () =>
            {
                foreach (var cell in M3Core.Instance.Cells.Values)
                {
                    if (!cell.IsVisible || cell[MECH.ArrowCell] > 0)
                        continue;

                    M3Core.Instance.ChangeLevel((ICanChangeLevelMechanic) cell.GetMechanic(MECH.CoverCell), -1, cell);
                }

                M3Core.Instance.EditorUtils.OnChange();
            });
        }

        public void UpdateForToolbarTileView()
        {
            // For toolbar tiles the cell moves to z -2.5 and the sprite shrinks to a quarter. The
            // "treasure" part must already exist.
            Cell.transform.SetLocalZ(-2.5f);
            var tileView = Cell.parts["treasure"].GetComponentInChildren<tk2dBaseSprite>();
            tileView.scale = Vector3.one * 0.25f;
            tileView.transform.ResetLocalPosition();
        }

        public Transform GetTreasure()
        {
            return Cell.parts["treasure"];
        }
        
        public void UpdateTreasure()
        {
            Transform tr;
            Cell.parts.TryGetValue("treasure", out tr);
            
            // With no view yet there is nothing to rotate; the stored direction is applied later
            // by LoadArgs or the setter.
            if (tr == null)
                return;
            
            // Each step is a quarter turn clockwise, e.g. direction 1 gives -90 degrees.
            tr.SetRotationZ(TreasureDirection * -90);
        }

        public override void Toggle()
        {
            // Alternates between 0 and 1; from level 2 it goes to 1. The treasure target and UI
            // are then refreshed.
            IntValue = (IntValue + 1) % 2;
            M3EditorUtils.UpdateTarget(PuzzleTargetType.Treasures, true, true, false);
            M3Core.Instance.UIController.OnChange();
        }

        public override void LoadArgs(JsonArgs args)
        {
            base.LoadArgs(args);
            // Applies the loaded direction to the view after the base load has finished.
            UpdateTreasure();
        }

        protected override void LoadArgsInternal(JsonArgs args)
        {
            base.LoadArgsInternal(args);
            // Reads the record stored under MechanicKey and keeps the current direction when it
            // has no "treasureDirection".
            if (!args.mechArgs[MechanicKey].ContainsKey("treasureDirection"))
                return;
            
            TreasureDirection = args.mechArgs[MechanicKey]["treasureDirection"];
        }

        public override void SetArgs(JsonArgs args)
        {
            base.SetArgs(args);
            
            if (IntValue == 0)
                return;

            // Written only for cells with a treasure, into the record the base SetArgs filled.
            args.mechArgs[MechanicKey]["treasureDirection"] = TreasureDirection;
        }

        public override void Clear()
        {
            base.Clear();
            Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
            TreasureDirection = 0;
        }

        public override bool Rotate()
        {
            if (IntValue <= 0)
                return false;
            
            // Cycles 0→1→2→3→0, only when a treasure is present; false tells the caller nothing
            // turned.
            TreasureDirection = (TreasureDirection + 1) % 4;
            UpdateTreasure();
            
            return true;
        }

        public RectPoint GetTreasureDirection()
        {
            // The index selects from CellController.BorderDirections.
            return CellController.BorderDirections[TreasureDirection];
        }

        public OrderedSet<RectPoint> GetTreasurePoints()
        {
            // Builds n rows by 2n steps from the cell: e.g. level 2 gives j 0..3 along dir and i
            // 0..1 along dir rotated 270, which is 8 points in insertion order.
            RectPoint dir = GetTreasureDirection();
            RectPoint subPerpDir = dir.Rotate270();

            OrderedSet<RectPoint> points = new OrderedSet<RectPoint>();

            int n = IntValue;
            int[] lengths = { n, 2 * n };
            
            for (int i = 0; i < lengths[0]; i++)
            {
                for (int j = 0; j < lengths[1]; j++)
                {
                    points.Add(Cell.Point + dir * j + subPerpDir * i);
                }
            }

            return points;
        }

        public void SetSameValueToCell(CellController cell)
        {
            // Gives another cell the same level of this mechanic.
            cell[MechanicKey] = IntValue;
        }
    }
}
