/*
 * Lays a rectangular cover over a block of cells and lifts it once enough tokens of a target color
 * have popped. The block is anchored at the owning cell and extends north and east. The anchor
 * holds the one-entry target map (color to required count), the block size and a progress counter
 * shown as "value/target". Redraw marks every other cell in the block as a dependant at level 1,
 * so only the anchor counts pops and writes save data. UpdateMechanicView syncs the shared
 * TopCoverMechanicNode.coveredPoints set and rebuilds the pooled view, which ends in Redraw;
 * reaching the target clears the anchor and all dependants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;
using TMPro;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public class TopCoverCellIntMechanic : AbstractCellIntMechanic
    {
        public override string MechanicKey
        {
            get { return MECH.TopCoverCell; }
        }
        public override int ValuesLimit
        {
            get { return 2; }
        }

        /// <summary>
        /// Progress label built by UpdateCoverView on the anchor; UpdateText writes to it, so the
        /// view must exist before any pop is counted.
        /// </summary>
        private TextMeshPro textMeshPro = null;

        /// <summary>
        /// Holds a single entry: every accessor reads the first key, and color changes replace that
        /// key instead of adding one. It starts as red with a required count of 10.
        /// </summary>
        private Dictionary <TokenColor, int> _targets = new Dictionary<TokenColor, int> ()
        {
            {TokenColor.Red, 10},
        };

        /// <summary>
        /// Pop counts per color, seeded with zero on first use and kept between 0 and the target by
        /// clamping.
        /// </summary>
        private Dictionary<TokenColor, int> _values = new Dictionary<TokenColor, int>();


        /// <summary>
        /// Extra rows above and columns to the right of the anchor, so the covered block is
        /// (width+1) by (height+1) cells.
        /// </summary>
        private int height = 1;
        private int width = 1; 
        
        public void ChangeHeight(int value)
        {
            // Keeps at least one extra row and the top row inside the board: with board height 9
            // and anchor Y 3 the maximum is 9-3-1=5, covering rows 3 to 8.
            height = Mathf.Clamp(height + value, 1, M3Core.Instance.height - Cell.Point.Y - 1);
            Redraw();
        }
        
        public void ChangeWidth(int value)
        {
            width = Mathf.Clamp(width + value, 1, M3Core.Instance.width - Cell.Point.X - 1);
            Redraw();
        }
        
        public override void OnShiftPlus()
        {
            // Raises the required count of the single target by one and refreshes the view so the
            // label shows it.
            _targets[_targets.Keys.ToArray()[0]]++;
            
            UpdateMechanicView();
        }

        public override void OnShiftMinus()
        {
            // The lower bound of 1 stops the target from reaching zero.
            _targets[_targets.Keys.ToArray()[0]] = Mathf.Clamp(_targets[_targets.Keys.ToArray()[0]] - 1, 1, int.MaxValue);
            UpdateMechanicView();
        }

        public override void OnCtrlMinus()
        {
            // Level moves through the IntValue setter and stays within 0..2.
            IntValue = Mathf.Clamp(IntValue - 1, 0, 2);
        }

        public override int ContainerLevel()
        {
            return _intValue;
        }

        public override void SetArgs(JsonArgs args)
        {
            // Uncovered and dependant cells write nothing, so the level data holds one record per
            // block, at its anchor.
            if (IntValue == 0 || isDependant)
                return;

            var mechArgs = new Dictionary<string, int>();
            mechArgs["level"] = IntValue;
            mechArgs["height"] = height;
            mechArgs["width"] = width;
            // The color is stored as its integer enum value and cast back in LoadArgsInternal.
            mechArgs["target0_color"] = (int) _targets.Keys.ToArray()[0];
            mechArgs["target0_value"] = _targets[_targets.Keys.ToArray()[0]];
            args.mechArgs[MechanicKey] = mechArgs;
        }

        protected override void LoadArgsInternal(JsonArgs args)
        {
            base.LoadArgsInternal(args);

            Dictionary<string, int> mechArgs;
            args.mechArgs.TryGetValue(MechanicKey, out mechArgs);
            // Records without "height" leave the current size and target as they are.
            if (mechArgs != null && mechArgs.ContainsKey("height"))
            {
                height = mechArgs["height"];
                // Width is read whenever height is present, matching SetArgs, which writes both
                // together.
                width = mechArgs["width"];

                if (mechArgs.ContainsKey("target0_color"))
                {
                    // ChangeTargetColor moves the existing count under the saved color, and the
                    // next line overwrites that count with the saved one.
                    ChangeTargetColor(_targets.Keys.ToArray()[0], (TokenColor) mechArgs["target0_color"]);
                    _targets[_targets.Keys.ToArray()[0]] = mechArgs["target0_value"];
                }
            }

            // Re-registers dependants for the loaded size.
            Redraw();
        }

        public TopCoverCellIntMechanic(CellController cell) : base(cell)
        {
        }

        private void Redraw()
        {
            // Returns early when the cell's object is named exactly "Cell".
            if (Cell.name.Equals("Cell"))
            {
                return;
            }
            
            // Only the anchor owns the block; dependants never lay it out.
            if (isDependant)
                return;
            
            if (IntValue > 0)
            {
                SpriteRenderer sr = Cell.parts["topCover"].Find("Blanket").GetComponent<SpriteRenderer>();
                // The blanket sprite grows with the block, e.g. width 1 and height 2 give (2·1.18,
                // 3·1.18) = (2.36, 3.54).
                sr.size = new Vector2((width + 1) * 1.18f, (height + 1) * 1.18f);
            }

            // Releases every dependant from the last layout first, so shrinking the block or
            // dropping the level frees cells that fall outside it.
            foreach (var dependant in dependants)
            {
                dependant.isDependant = false;
                dependant.IntValue = 0;
            }
            
            if (IntValue == 0)
                return;
            
            dependants.Clear();
            
            // Inclusive loops visit (height+1)·(width+1) offsets; with width 1 and height 1 that
            // is four, and skipping the anchor at (0,0) leaves three dependants.
            for (int i = 0; i <= height; i++)
            {
                for (int j = 0; j <= width; j++)
                {
                    if (j == 0 && i == 0)
                        continue;

                    CellController cell;
                    // Offsets past the board edge have no controller and are skipped.
                    M3Core.Instance.Cells.TryGetValue(Cell.Point + RectPoint.North * i + RectPoint.East * j, out cell);
                    if (cell != null)
                    {
                        // The cast assumes every cell carries this mechanic under the same key.
                        var topCell = (TopCoverCellIntMechanic)cell.GetMechanic(MechanicKey);
                        // Marked before its level is set, because UpdateCoverView reads
                        // isDependant to hide the blanket and skip building the target label.
                        topCell.SetDependant();
                        topCell.IntValue = 1;
                        
                        dependants.Add(topCell);
                    }
                }
            }

            if (targetTr != null)
            {
                // Centers the label over the block at 61 units per step, e.g. width 2 and height 1
                // give x=122, y=61, and one unit toward the camera.
                targetTr.localPosition = Vector3.right * ((122f / 2) * width) + Vector3.up * ((122f / 2) * height) + Vector3.back;
            }
        }

        /// <summary>
        /// True on cells covered by another cell's block; such cells ignore pops, saving and
        /// layout.
        /// </summary>
        private bool isDependant = false;

        /// <summary>
        /// Cells this anchor set to level 1 in its last Redraw, released again before the next
        /// layout.
        /// </summary>
        List<TopCoverCellIntMechanic> dependants = new List<TopCoverCellIntMechanic>();

        private void SetDependant()
        {
            isDependant = true;
        }

        protected override void UpdateMechanicView()
        {
            // Toolbar preview cells leave the shared covered-point set untouched.
            if (!Cell.IsForToolbarOnly)
            {
                if (IntValue == 0)
                {
                    TopCoverMechanicNode.coveredPoints.Remove(Cell.Point);
                }
                else
                {
                    TopCoverMechanicNode.coveredPoints.Add(Cell.Point);
                }
            }

            // UpdateCoverView finishes with Redraw, so the view and the block layout are rebuilt
            // together.
            UpdateCoverView(Cell, "topCover", IntValue, TopCoverMechanicNode.Instance.Cover);
        }

        public void ColorTokenPopped(AbstractToken obj)
        {
            // Only a covered anchor counts pops; colors other than the target are ignored.
            if (IntValue == 0 || isDependant)
                return;

            if (!_targets.ContainsKey(obj.Color))
            {
                return;
            }
            
            if (!_values.ContainsKey(obj.Color))
            {
                _values[obj.Color] = 0;
            }
            
            // The clamp caps progress at the target: with target 10, the pop that takes 9 to 10
            // completes it, and after that the level is 0 and later pops return early.
            _values[obj.Color] = Mathf.Clamp(_values[obj.Color] + 1, 0, _targets[obj.Color]);
            
            UpdateText(obj.Color);
            
            if (_values[obj.Color] == _targets[obj.Color])
            {
                // Clearing the anchor and each dependant queues their tokens for popping and flags
                // each of their columns to fall.
                IntValue = 0;
                
                M3Core.Instance.GoingToPopAttempt.Add(Cell.Token);
                M3Core.Instance.Gravity.TEST_MarkedForFallDown[Cell.Point.X] = true;
                
                foreach (var topCell in dependants)
                {
                    topCell.isDependant = false;
                    topCell.IntValue = 0;
                    
                    M3Core.Instance.GoingToPopAttempt.Add(topCell.Cell.Token);
                    M3Core.Instance.Gravity.TEST_MarkedForFallDown[topCell.Cell.Point.X] = true;
                }
            }
        }
        
        public void ColorDown()
        {
            var color = _targets.Keys.ToArray()[0];
            // Shifts the target color one step back and keeps its required count.
            var newColor = color.ShiftColorBy(-1);
            ChangeTargetColor(color, newColor);
            UpdateMechanicView();
        }

        private void ChangeTargetColor(TokenColor color, TokenColor newColor)
        {
            // Removing before adding means Add never meets an existing key, even when newColor
            // equals color.
            var value = _targets[color];
            _targets.Remove(color);
            _targets.Add(newColor, value);
        }

        public void ColorUp()
        {
            // Shifts the target color one step forward and keeps its required count.
            var color = _targets.Keys.ToArray()[0];
            var newColor = color.ShiftColorBy(1);
            var v = _targets[color];
            _targets.Remove(color);
            _targets.Add(newColor, v);
            UpdateMechanicView();
        }

        private void UpdateText(TokenColor color)
        {
            // Seeding zero lets the label read "0/10" before any pop.
            if (!_values.ContainsKey(color))
            {
                _values[color] = 0;
            }
            textMeshPro.text = _values[color] + "/" + _targets[color];
        }

        private Transform targetTr = null; 
        
        /// <summary>
        /// Despawns any existing view for partKey, spawns a fresh one when level is above zero,
        /// registers it under partKey, then lays out the block.
        /// </summary>
        public void UpdateCoverView(CellController cell, string partKey, int level, Transform prefab, Action<Transform> initAction = null)
        {
            
            var parts = cell.parts;
            var pool = M3Core.Instance.Pool;
            
            if (parts.ContainsKey(partKey))
            {
                MonoBehaviour.print("TOP: " + cell.Point);
                
                var topCoverTr = parts[partKey];
                // The TargetSprite holder is destroyed directly rather than returned to the pool
                // with the cover.
                UnityEngine.Object.Destroy(topCoverTr.Find("TargetSprite") == null ? null : topCoverTr.Find("TargetSprite").gameObject);
                pool.Despawn(topCoverTr);
                parts.Remove(partKey);
            }

            if (level > 0 && !parts.ContainsKey(partKey))
            {
                var spawn = pool.Spawn(prefab);

                spawn.parent = cell.transform;
                spawn.ResetScale();
                // Local z of -3 puts the cover in front of the cell contents.
                spawn.localPosition = new Vector3(0, 0, -3);
                spawn.Find("Blanket").gameObject.SetActive(!isDependant);


                if (!isDependant)
                {
                    var objj = new GameObject("TargetSprite");
                    objj.transform.parent = spawn;
                    objj.transform.localPosition = Vector3.back;

                    // A pooled SimpleToken supplies the colored look; its SimpleToken component is
                    // then destroyed so only the visual remains, scaled to 0.7.
                    var tokenViewTransform = pool.Spawn(CellMechanicNode.Instance.SimpleToken.transform).GetComponent<SimpleToken>();

                    tokenViewTransform.Color = _targets.Keys.ToArray()[0];
                    
                    UnityEngine.Object.Destroy(tokenViewTransform.GetComponent<SimpleToken>());
                    Transform tr = tokenViewTransform.transform;
                    tr.parent = objj.transform;
                    tr.ResetLocalPosition();
                    tr.localScale = Vector3.one * 0.7f;
                    
                    
                    var textTest = pool.Spawn(CellMechanicNode.Instance.Text).GetComponentInChildren<TextMeshPro>();

                    textTest.transform.parent = objj.transform;
                    textTest.transform.localPosition = Vector3.back * 0.1f;
                    textTest.transform.name = "TargetText";
                    textTest.fontSizeMax = 15;
                    
                    // Both fields point at the newest label, which UpdateText and Redraw then use.
                    textMeshPro = textTest;
                    targetTr = objj.transform;

                    UpdateText(_targets.Keys.ToArray()[0]);
                }
                
                
                if (initAction != null)
                {
                    // Lets a caller adjust the spawned view before it is registered in parts.
                    initAction(spawn);
                }

                parts.Add(partKey, spawn);
            }

            Redraw();
        }
    }
}
