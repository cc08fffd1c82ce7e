/*
 * Represents one board cell, holding its token, grid point, neighbour links and the mechanics of
 * its base holder. Init must run before UpdateCellBorders, because it creates the borders handler
 * that call uses. UpdateDiagCells caches neighbours from Core.Cells and must be rerun when cells
 * change, so that IsFixed and HasSpaceForToken see current links. Pops, page up/down and shift
 * plus/minus are passed to every mechanic, and pops also raise the static OnPopEvent. ToJson and
 * LoadArgs save and restore mechanic args, with a hidden flag marking invisible cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using Assets.Scripts.Utils;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.Borders;
using MeldeFen.Match3.Code.Mechanic.CustomMechanic;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3
{
    public class CellController : AbstractMechanicsHodler, IHandlePageUpAndDown
    {
        /// <summary>
        /// Order is North, East, South, West; UpdateDiagCells fills MainDirectionCells by these
        /// indices, so index 0 holds the northern neighbour.
        /// </summary>
        public static readonly RectPoint[] BorderDirections = new[]
        {
            RectPoint.North,
            RectPoint.East,
            RectPoint.South,
            RectPoint.West
        };

        /// <summary>
        /// Named child transforms; GetLilly, ReplaceLilly and UpdateLillyPad all use the "lilly"
        /// key.
        /// </summary>
        internal readonly Dictionary<string, Transform> parts = new Dictionary<string, Transform>();
        public RectPoint Point;
        public tk2dBaseSprite sprite;
        public GameObject selection;
        public GameObject inGameSelection;
        private bool isInEditorSelected;
        private bool isInGameSelected;
        private bool isVisible;
        public AbstractToken Token;
        private CellBordersHandler bordersHandler;

        /// <summary>
        /// Filled by UpdateDiagCells in BorderDirections order, with null where no cell exists at
        /// that point.
        /// </summary>
        public CellController[] MainDirectionCells;
        
        /// <summary>
        /// Neighbour links cached by UpdateDiagCells; null at board edges or where no cell exists.
        /// </summary>
        public CellController UpperCell;
        public CellController BottomCell;
        public CellController RightCell;

        /// <summary>
        /// Filled from M3Gravity.DiagDirections[0] and [1] by UpdateDiagCells, and not serialized
        /// by Unity.
        /// </summary>
        [NonSerialized] public readonly CellController[] DiagCells = new CellController[2];
        public bool IsForToolbarOnly;
        private readonly Dictionary<int, Transform> _visualBorders = new Dictionary<int, Transform>();
        public int BorderMask;
        private int _treasureDirection;
        /// <summary>
        /// Running fade loop of the glove selection; its OnKill callback resets it to null so a new
        /// loop can start.
        /// </summary>
        private Sequence _selectionSeq;

        public CellController()
        {
        }


        public bool IsInEditorSelected
        {
            get { return isInEditorSelected; }
            set
            {
                isInEditorSelected = value;
                selection.SetActive(isInEditorSelected);
            }
        }

        public void StartGloveSelectionTween()
        {
            // Only one loop per cell: a second call while it runs does nothing.
            if (_selectionSeq != null)
            {
                return;
            }
            IsInGameSelected = true;
            _selectionSeq = DOTween.Sequence();
            _selectionSeq.OnKill(() => { _selectionSeq = null; });
            var sprite = inGameSelection.GetComponent<tk2dBaseSprite>();
            sprite.SetAlpha(0.95f);
            // Fades from 0.95 to 0.25 and back over 3 seconds in total, repeating without end (-1
            // loops) until StopGloveSelectionTween kills it.
            _selectionSeq
                .Append(sprite.DOFade(0.25f, 1.5f).SetEase(Ease.Linear))
                .Append(sprite.DOFade(0.95f, 1.5f).SetEase(Ease.Linear))
                .SetLoops(-1);
        }

        public void StopGloveSelectionTween()
        {
            IsInGameSelected = false;
            // Killing fires OnKill, which clears _selectionSeq; the null check covers a stop when
            // no loop is running.
            _selectionSeq?.Kill();
        }
        
        public bool IsInGameSelected
        {
            get { return isInGameSelected; }
            set
            {
                isInGameSelected = value;
                inGameSelection.SetActive(isInGameSelected);
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                sprite.gameObject.SetActive(isVisible);
            }
        }

        /// <summary>
        /// True when the ProductiveCell or TeleportExit value is positive, or when the cell holds a
        /// GrassToken with no visible cell above it (either none or hidden).
        /// </summary>
        public bool CanEmitTokens =>
            this["ProductiveCell"] > 0 ||
            this["TeleportExit"] > 0 ||
            (Token != null && Token is GrassToken && (UpperCell == null || !UpperCell.IsVisible));

        public int TreasureLevel
        {
            get
            {
                // Reads 0 when the cell has no treasure mechanic; the setter likewise drops the
                // value in that case.
                var intMechanic = TryGetMechanicByType<TreasureCellIntMechanicBase>();
                return intMechanic?.IntValue ?? 0;
            }
            set
            {
                var intMechanic = TryGetMechanicByType<TreasureCellIntMechanicBase>();
                if (intMechanic != null)
                {
                    intMechanic.IntValue = value;
                }
            }
        }

        public static event Action<CellController, M3Core.PopContext> OnPopEvent;

        public static event Action<CellController> CellModifiedEvent;

        public void OnPop(M3Core.PopContext context)
        {
            // Mechanics react first, then OnPopEvent subscribers are told.
            foreach (var pair in _mechanics)
            {
                pair.Value.OnPop();
            }

            PopEventCall(this, context);
        }

        public void Clear(bool skipEditorSelection = false)
        {
            Token = null;
            if (!skipEditorSelection)
            {
                IsInEditorSelected = false;
            }

            IsInGameSelected = false;
            // Leaves the cell empty and shown; HideInEditor relies on this and then hides it.
            IsVisible = true;
            ClearMechanics();
        }

        public void HideInEditor()
        {
            // Keeps the editor selection while clearing everything else, then hides the cell.
            Clear(skipEditorSelection: true);
            IsVisible = false;
        }

        public void UpdateCellBorders()
        {
            // Throws if Init has not run, because bordersHandler is created there.
            bordersHandler.UpdateBorders();
        }

        public void Init(M3Core _m3Core)
        {
            // Repeated calls keep the first handler; the core argument is not used here.
            if (bordersHandler != null)
            {
                return;
            }

            bordersHandler = new CellBordersHandler(this);
        }

        public void ShowVisualBorders(bool isVisible)
        {
            foreach (var value in _visualBorders.Values)
            {
                value.gameObject.SetActive(isVisible);
            }
        }

        public void Rotate()
        {
            // Any stops at the first mechanic whose Rotate returns true, so mechanics after it are
            // not asked to rotate.
            if (_mechanics.Values.Any(mechanic => mechanic.Rotate())) return;
        }

        public void DoWhenBorders(Action<CellController, RectPoint> callback)
        {
            for (int i = 0; i < BorderDirections.Length; i++)
            {
                var borderDirection = BorderDirections[i];
                // Each divided side is reported from both cells: first the neighbour with the
                // reversed direction, if it exists, then this cell. A border to the East gives
                // (eastCell, West) and then (this, East).
                if (CellDividersMechanicNode.IsThereBorderBetweenWith(Point, borderDirection))
                {
                    this.Core.Cells.TryGetValue(Point + borderDirection, out var otherCell);
                    if (otherCell != null)
                    {
                        callback.Invoke(otherCell, borderDirection.Negate());
                    }
                    callback.Invoke(this, borderDirection);
                }
            }
        }
        
        private void RemoveBorderWith(RectPoint direction)
        {
            // A border may be stored on either cell: it is removed here if stored here, otherwise
            // from the neighbour's reversed side, and nothing happens when there is no neighbour.
            if (ContainsMechanic("CellDividers") && GetMechanic<CellDividersMechanic>().HasBorderWithDirection(direction))
            {
                GetMechanic<CellDividersMechanic>().RemoveBorder(direction);
                return;
            }
            var point = Point + direction;
            if (!Core.Cells.ContainsKey(point))
            {
                return;
            }
            Core.Cells[point].GetMechanic<CellDividersMechanic>().RemoveBorder(direction.Negate());
        }

        public bool HasBorderWith(RectPoint p1)
        {
            var cellDividersDirections = GetMechanic("CellDividers") as CellDividersMechanic;
            // The cast gives null when the cell has no CellDividers mechanic, so the result is
            // false.
            return cellDividersDirections != null && cellDividersDirections.HasBorderWith(p1);
        }

        public Transform GetLilly()
        {
            // Returns null when no lilly part is registered.
            parts.TryGetValue("lilly", out Transform lilly);
            return lilly;
        }
        
        public void ReplaceLilly(Transform lilly)
        {
            parts["lilly"] = lilly;
        }

        public void UpdateLillyPad()
        {
            // Only glass blocks hide the lilly; the "lilly" key must exist, or the dictionary
            // indexer throws.
            if (Token is GlassBlockToken)
            {
                parts["lilly"].gameObject.SetActive(false);
                Core.TechUtils.UpdateLillyPad(this);
            }
        }


        public void UpdateTargetOnToggle()
        {
            // Refreshes treasure and tile targets, then raises CellModifiedEvent.
            M3EditorUtils.UpdateTarget(PuzzleTargetType.Treasures);
            M3EditorUtils.UpdateTarget(PuzzleTargetType.Tiles);

            OnCellModifiedEvent();
        }

        public void UpdateTargetOnClearMechanics()
        {
            // Only targets that exist in the current puzzle are refreshed.
            if (Core.GetPuzzleTargetInstByType(PuzzleTargetType.Carpet, TokenColor.All) != null) M3EditorUtils.UpdateTarget(PuzzleTargetType.Carpet);
            if (Core.GetPuzzleTargetInstByType(PuzzleTargetType.Tiles, TokenColor.All) != null) M3EditorUtils.UpdateTarget(PuzzleTargetType.Tiles);
        }

        public void OnShiftPlus()
        {
            foreach (var pair in _mechanics)
            {
                pair.Value.OnShiftPlus();
            }
        }

        public void OnShiftMinus()
        {
            foreach (var pair in _mechanics)
            {
                pair.Value.OnShiftMinus();
            }
        }

        public void Fade(float target, float duration, float delay = 0)
        {
            // Finds only active sprites in this cell's hierarchy and fades each to target alpha
            // after delay seconds.
            var sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
            for (var i = 0; i < sprites.Length; i++)
            {
                sprites[i].DOFade(target, duration).SetDelay(delay);
            }
        }

        public NewJsonCell ToJson()
        {
            var cellJson = new NewJsonCell();

            var args = GetArgs();
            // A cell whose args are empty saves as null, so only cells that carry data are written
            // out.
            if (args.IsEmpty())
            {
                return null;
            }
            
            cellJson.x = Point.X;
            cellJson.y = Point.Y;
            cellJson.args = args;
            
            return cellJson;
        }

        public override JsonArgs GetArgs()
        {
            var jsonArgs = base.GetArgs();
            if (!IsVisible)
            {
                // Marks a hidden cell; LoadArgs turns this flag back into IsVisible false.
                jsonArgs.flags.Add("hidden", true);
            }

            return jsonArgs;
        }

        public void LoadArgs(JsonArgs args)
        {
            if (args == null)
            {
                return;
            }

            // First pass: only mechanics whose SaveThisMechanicArgsImplicitly returns a non-empty
            // string load from args.
            foreach (var mechanic in _mechanics.Values)
            {
                if (string.IsNullOrEmpty(mechanic.SaveThisMechanicArgsImplicitly()))
                {
                    continue;
                }
                mechanic.LoadArgs(args);
            }
            
            // Second pass: each mechArgs key picks a mechanic through GetMechanic, and that
            // mechanic reads from the whole args object.
            foreach (var argsValue in args.mechArgs)
            {
                var mechanic = GetMechanic(argsValue.Key);
                mechanic.LoadArgs(args);
            }

            if (args.flags.ContainsKey("hidden"))
            {
                IsVisible = false;
                // Hidden cells are also recorded by point in Core.HiddenCells.
                Core.HiddenCells.Add(Point);
            }
        }

        [Obsolete("Remove this with JsonArgs.mechanics")]
        public void AddMechanicByKey(string key)
        {
            // Overwrites any mechanic already stored under key.
            _mechanics[key] = MECH.GetByKey(key, this);
        }

        public void UpdateDiagCells()
        {
            var diag = M3Gravity.DiagDirections;
            // A new array each call, so code holding the old array does not see the refreshed
            // links.
            MainDirectionCells = new CellController[4];
            for (int i = 0; i < 2; i++)
            {
                // TryGetValue writes null for points with no cell, so stale links are cleared as
                // well.
                this.Core.Cells.TryGetValue(Point + diag[i], out DiagCells[i]);
            }

            for (int i = 0; i < BorderDirections.Length; i++)
            {
                this.Core.Cells.TryGetValue(Point + BorderDirections[i], out MainDirectionCells[i]);
            }

            this.Core.Cells.TryGetValue(Point + RectPoint.North, out UpperCell);
            this.Core.Cells.TryGetValue(Point + RectPoint.South, out BottomCell);
            this.Core.Cells.TryGetValue(Point + RectPoint.East, out RightCell);
        }

        public static void PopEventCall(CellController cell, M3Core.PopContext context)
        {
            // Copies the delegate so a single snapshot is checked and invoked.
            var handler = OnPopEvent;
            handler?.Invoke(cell, context);
        }

        public bool IsFixed()
        {
            if (!isVisible)
            {
                // A hidden cell counts as fixed unless it is hollow (HollowCell value 1) and the
                // cell below has room, which follows hollow cells downward.
                return this["HollowCell"] != 1 || BottomCell == null || !BottomCell.HasSpaceForToken();
            }

            // Grass never fixes a visible cell, even when it lies under a cover.
            if (Token is GrassToken)
                return false;

            // && binds tighter than ||: the cell is fixed when its token is fixed, or when a top
            // cover lies over this point.
            return Token != null && Token.IsFixed || TopCoverMechanicNode.IsUnderCover(Point);
        }

        bool HasSpaceForToken()
        {
            if (!isVisible)
            {
                // A hidden hollow cell passes the check to the cell below, so a column of hollow
                // cells ends at the first visible one, which has space only when it holds no
                // token.
                return this["HollowCell"] == 1 && BottomCell != null && BottomCell.HasSpaceForToken();
            }

            return Token == null;
        }

        public List<CellController> StartOnNeighbours(Action<CellController> action, Func<CellController, bool> canSelectThisCell)
        {
            var selectedCells = new List<CellController>();
            // Only cells that exist and pass the filter are kept; each one is added to the result
            // before action runs on it.
            foreach (var direction in RectPoint.MainDirections)
            {
                Core.Cells.TryGetValue(Point + direction, out var cell);
                if (cell != null && canSelectThisCell.Invoke(cell))
                {
                    selectedCells.Add(cell);
                    action.Invoke(cell);
                }
            }

            return selectedCells;
        }

        void OnCellModifiedEvent()
        {
            if (CellModifiedEvent != null) CellModifiedEvent(this);
        }

        public void OnPageUp()
        {
            // Forwarded to every mechanic, in the same way as the shift handlers.
            foreach (var mechanic in _mechanics.Values)
            {
                mechanic.OnPageUp();
            }
        }

        public void OnPageDown()
        {
            foreach (var mechanic in _mechanics.Values)
            {
                mechanic.OnPageDown();
            }
        }
    }
}
