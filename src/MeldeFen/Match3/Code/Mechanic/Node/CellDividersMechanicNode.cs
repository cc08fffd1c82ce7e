/*
 * Manages the dividers between neighbouring cells, for play and for the level editor.
 * UpdateDividers rebuilds a static set of divider keys and every cell's BorderMask from the cells'
 * CellDividers mechanics. The IsThereBorder queries read only that cache, so it must be rebuilt
 * after any border change. Pops wear down border life through each cell's CellDividersMechanic. In
 * the editor, a selector object marks the chosen divider. Mouse scroll changes its value while a
 * CellDividers cell is in the editor buffer, and Update shows or hides the visual borders to match
 * that buffer state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Dividers;
using MeldeFen.Match3.Code.Mechanic.CustomMechanic;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class CellDividersMechanicNode: MechanicNode<CellDividersMechanicNode>
    {
        [PoolIt]
        public Transform Border;

        [PoolIt]
        public Transform[] WoodBorders;

        public Transform DividerSelection;

        /// <summary>
        /// Created on first use by SetSelection and destroyed by Clear.
        /// </summary>
        private CellDividerSelector _selector = null;

        /// <summary>
        /// Holds the visibility last applied, so cells are only touched when it changes.
        /// </summary>
        private bool _isVisualBordersVisible;
        
        /// <summary>
        /// Holds the selector's value after the latest scroll. It is -1 until a scroll has changed
        /// it.
        /// </summary>
        public static int InitBorderValue = -1;

        private void OnEnable()
        {
            print ("Enable Dividers");
            
            M3Core.Instance.MouseScrollEvent += OnMouseScroll;
            M3Core.Instance.ClearEvent += Clear;
            CellController.OnPopEvent += OnPopEvent;
        }
        
        private static void OnPopEvent(CellController cellArg, M3Core.PopContext popContext)
        {
            // For each bordering cell and direction, the direction is turned into its index in
            // BorderDirections. That border's life is then reduced for this pop. Cells without a
            // CellDividers mechanic are skipped.
            cellArg.DoWhenBorders((cell, direction) =>
            {
                var dividersMechanic = 
                    cell.GetMechanic("CellDividers") as CellDividersMechanic;

                if (dividersMechanic == null)
                {
                    return;
                }
                dividersMechanic.DecreaseBorderLifeByIndex_OnPop(Array.IndexOf(CellController.BorderDirections, direction), popContext);
            });
        }

        private void OnDisable()
        {
            M3Core.Instance.MouseScrollEvent -= OnMouseScroll;
            CellController.OnPopEvent -= OnPopEvent;
            M3Core.Instance.ClearEvent -= Clear;
        }

        private void Clear()
        {
            if (_selector != null)
            {
                _selector.SetVisible(false);
                // The selection object is hidden first, then its instantiated GameObject is
                // destroyed, and the reference is dropped so that SetSelection creates a new one.
                Destroy(_selector.Instance.gameObject);                
                _selector = null;
            }
        }

        private void OnMouseScroll(int delta, M3Core.SomeState arg2)
        {
            // Scrolls already handled elsewhere are ignored. Setting isDone below marks this
            // scroll as consumed for the handlers that follow.
            if (arg2.isDone)
                return;

            if (_selector == null)
                return;

            // Scrolling only edits the divider value while a CellDividers cell is in the editor
            // buffer.
            if (!IsDividerInBuffer())
                return;

            _selector.ChangeValue(delta);
            InitBorderValue = _selector.GetValue();

            arg2.isDone = true;
        }

        /// <summary>
        /// Shared cache of dividers, each keyed by the owning cell and its neighbour. It is filled
        /// only by UpdateDividers.
        /// </summary>
        private static readonly HashSet<DividerKey> DividerKeys = new HashSet<DividerKey>(); 
        
        public static void UpdateDividers()
        {
            M3Core m3 = M3Core.Instance;
            // Clearing the keys and masks first keeps borders that were removed from lingering in
            // the cache.
            DividerKeys.Clear();
            
            foreach (CellController cell in m3.Cells.Values)
            {
                cell.BorderMask = 0;
            }
            
            foreach (RectPoint rectPoint in m3.Cells.Keys)
            {
                CellController rectPointCell = m3.Cells[rectPoint];

                foreach (RectPoint rectPointDirection in m3.neighbourDirections)
                {
                    RectPoint neighbourHoodRectPoint = rectPoint + rectPointDirection;
                        
                    if (!m3.Cells.ContainsKey(neighbourHoodRectPoint))
                    {
                        continue;
                    }
                        
                    if (!rectPointCell.HasBorderWith(neighbourHoodRectPoint))
                    {
                        continue;
                    }

                    CellController neighbourHoodRectPointCell = m3.Cells[neighbourHoodRectPoint];

                    // When both neighbours declare the same divider, the neighbour's copy is
                    // removed. Only the cell being scanned keeps it, so one divider is never
                    // counted twice.
                    if (neighbourHoodRectPointCell.HasBorderWith(rectPointCell.Point))
                    {
                        CellDividersMechanic mechanic = 
                            neighbourHoodRectPointCell.GetMechanic("CellDividers") as CellDividersMechanic;
                        
                        if (mechanic != null)
                        {
                            mechanic.RemoveBorder(rectPointDirection.Negate());
                        }
                    }

                    // Both sides get a bit: the cell for the direction and the neighbour for its
                    // opposite. Example: (2,3) bordering (3,3) sets (1,0) on (2,3) and (-1,0) on
                    // (3,3).
                    DividerKeys.Add(new DividerKey(rectPoint, neighbourHoodRectPoint));
                    neighbourHoodRectPointCell.BorderMask |= rectPointDirection.Negate().GetInt();
                    rectPointCell.BorderMask |= rectPointDirection.GetInt();
                }
            }
        }

        public static bool IsThereBorderBetween(RectPoint p1, RectPoint p2)
        {
            return DividerKeys.Contains(new DividerKey(p1, p2));
        }

        /// <summary>
        /// If the cache already has a divider between the points, its value is changed on whichever
        /// cell owns it, trying p1 and then p2. Otherwise p1's mechanic changes the border at the
        /// index for direction p2 - p1, and the UI is notified. Both paths rebuild the cache
        /// afterwards.
        /// </summary>
        public void IncBorderBetween(RectPoint p1, RectPoint p2, int delta)
        {
            M3Core m3Core = M3Core.Instance;

            if (IsThereBorderBetween(p1, p2))
            {
                RectPoint[] points = { p1, p2};

                var reverse = points.Reverse();
                
                bool isSuccess = IncBorderBetween(points, delta);

                if (!isSuccess)
                {
                    // The reversed order makes p2 the owner when p1 holds no border toward p2.
                    IncBorderBetween(reverse.ToArray(), delta);
                }

                UpdateDividers();
            }
            else
            {
                CellController cell = m3Core.Cells[p1];

                // p2 - p1 has to be one of CellController.BorderDirections for the index to name a
                // real border.
                int index = Array.IndexOf(CellController.BorderDirections, p2 - p1);
                cell.GetMechanic<CellDividersMechanic>().IncBorderIndex(index, delta);
                UpdateDividers();
                m3Core.UIController.OnChange();
            }
        }
        
        private bool IncBorderBetween(RectPoint[] arr, int delta)
        {
            RectPoint p1 = arr[0];
            RectPoint p2 = arr[1];

            M3Core m3Core = M3Core.Instance;
            
            // A negative index means p1's mechanic has no border toward p2, so false lets the
            // caller try the other cell.
            int i = m3Core.Cells[p1].GetMechanic<CellDividersMechanic>().GetBorderWith(p2);

            if (i >= 0)
            {
                CellController cell = m3Core.Cells[p1];
                cell.GetMechanic<CellDividersMechanic>().IncBorderIndex(i, delta);
                return true;
            }

            return false;
        }

        public static bool IsThereBorderBetweenWith(RectPoint p1, RectPoint direction)
        {
            return DividerKeys.Contains(new DividerKey(p1, p1 + direction));
        }

        public static bool IsThereBorderBetweenDiagAndOrthCases(RectPoint p1, RectPoint p2)
        {
            return IsThereBorderBetween(p1, p2) || IsThereBorderBetweenDiagCase(p1, p2);
        }

        /// <summary>
        /// Multiplying by (1,0) and (0,1) splits delta into its horizontal step x and vertical step
        /// y. If either is zero, the points are not diagonal. Example p1=(2,2), p2=(3,3): c checks
        /// (3,3)-(2,3) and (3,3)-(3,2), e checks (2,2)-(3,2) and (2,2)-(2,3), d checks (2,2)-(3,2)
        /// and (3,3)-(2,3), and f checks (2,2)-(2,3) and (3,3)-(3,2). Any such pair of walls blocks
        /// the diagonal.
        /// </summary>
        private static bool IsThereBorderBetweenDiagCase(RectPoint p1, RectPoint p2)
        {
            RectPoint delta = p2 - p1;

            RectPoint x = delta * new RectPoint(1, 0);
            RectPoint y = delta * new RectPoint(0, 1);

            if (x == RectPoint.Zero || y == RectPoint.Zero)
            {
                return false;
            }

            bool c = IsThereBorderBetweenWith(p2, x.Negate()) && IsThereBorderBetweenWith(p2, y.Negate());
            bool d = IsThereBorderBetweenWith(p1, x) && IsThereBorderBetweenWith(p2, x.Negate());
            bool e = IsThereBorderBetweenWith(p1, x) && IsThereBorderBetweenWith(p1, y);
            bool f = IsThereBorderBetweenWith(p1, y) && IsThereBorderBetweenWith(p2, y.Negate());
            
            return c || d || e || f;
        }

        /// <summary>
        /// Tests the direction's bit in the BorderMask cached by UpdateDividers, so the result is
        /// only as current as the last rebuild.
        /// </summary>
        public static bool IsThereBorderWith(CellController cell, RectPoint direction)
        {
            return (cell.BorderMask & direction.GetInt()) > 0;
        }

        /// <summary>
        /// Places the selector on p1's border toward p2. The selection prefab is instantiated the
        /// first time this runs.
        /// </summary>
        public void SetSelection(RectPoint p1, RectPoint p2)
        {
            M3Core m3Core = M3Core.Instance;
            CellController cell = m3Core.Cells[p1];
            int index = Array.IndexOf(CellController.BorderDirections, p2 - p1);

            if (_selector == null)
            {
                _selector = new CellDividerSelector
                {
                    Instance = Instantiate(DividerSelection)
                };
            }
                
            _selector.SetPosition(cell, index, p1, p2);
        }

        /// <summary>
        /// The early return keeps the per-frame call from walking every cell when visibility has
        /// not changed.
        /// </summary>
        private void ShowVisualBorders(bool isVisible)
        {
            if (isVisible == _isVisualBordersVisible)
            {
                return;
            }

            M3Core m3Core = M3Core.Instance;

            foreach (CellController cell in m3Core.Cells.Values)
            {
                cell.ShowVisualBorders(isVisible);
            }

            _isVisualBordersVisible = isVisible;
            
            if (_selector != null)
            {
                _selector.SetVisible(isVisible);
            }
        }

        private void Update()
        {
            // Runs each frame, so the borders appear exactly while a CellDividers cell is in the
            // editor buffer.
            ShowVisualBorders(IsDividerInBuffer());
        }

        public static bool IsDividerInBuffer()
        {
            // With no last JSON cell, this returns false.
            NewJsonCell jsonCell = M3Core.Instance.EditorUtils.LastJsonCell;
            return jsonCell != null && jsonCell.args.mechArgs.ContainsKey("CellDividers");
        }


        public void RemoveSelected()
        {
            // Does nothing when no selector exists yet.
            if (_selector != null)
            {
                _selector.Remove();
            }
        }
    }
}
