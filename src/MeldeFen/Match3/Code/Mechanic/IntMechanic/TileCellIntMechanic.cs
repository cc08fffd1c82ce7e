/*
 * Puts a layered tile under a cell that counts toward the puzzle's Tiles target. While the value
 * is positive, the view keeps one pooled tile part on the cell and chooses its gold or silver look
 * from the value. Each pop on a tiled cell calls Hit, which lowers the value and credits the
 * target by one per layer removed. A tractor pop removes every remaining layer at once. Editor
 * toggles update the Tiles target, and a toolbar event scales the cell down.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public class TileCellIntMechanic : AbstractCellIntMechanic
    {
        public TileCellIntMechanic(CellController cell) : base(cell)
        {
            cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
        }

        protected override void UpdateMechanicView()
        {
            int val = IntValue;
            var parts = Cell.parts;
            var pool = M3Core.Instance.Pool;

            // At zero or below, any tile part is returned to the pool and its key dropped.
            if (val <= 0)
            {
                if (parts.ContainsKey("tile"))
                {
                    pool.Despawn(parts["tile"]);
                }
                parts.Remove("tile");
            }
            else
            {
                // A tile part is spawned only once and then reused. Later value changes only
                // change how it looks.
                if (!parts.ContainsKey("tile"))
                {
                    Transform tile = pool.Spawn(AbstractMechanicNode<TileMechanicNode>.Instance.Tile);
                    tile.parent = Cell.transform;
                    tile.ResetScale();
                    tile.localPosition = new Vector3(0, 0, -0.2f);
                    parts.Add("tile", tile);
                }

                // There are two prefab styles. One without "2" in its name swaps its sprite to the
                // Control's tile names, using the first for value 1 and the second otherwise. The
                // other style switches its Gold and Silver children instead.
                if (!parts["tile"].name.Contains("2"))
                {
                    string[] names = M3Core.Instance.Control.GetTileNames();
                    parts["tile"].GetComponent<tk2dBaseSprite>().SetSprite(val == 1 ? names[0] : names[1]);
                }
                else
                {
                    var isGold = val == 1;
                    parts["tile"].Find("Gold").gameObject.SetActive(isGold);
                    parts["tile"].Find("Silver").gameObject.SetActive(!isGold);
                }
            }
        }

        public override bool OnPop()
        {
            // Only a cell that still has a tile is hit and refreshes the targets view.
            if (IntValue > 0)
            {
                Hit();
                M3Core.Instance.UpdateTargetsView();
            }
            // Always returns true, whether or not a tile was present.
            return true;
        }

        public void UpdateForToolbarTileView()
        {
            // Shrinks the cell to 0.8 scale on X and Y when the toolbar-tile event fires.
            Cell.transform.SetScaleXY(0.8f, 0.8f);
        }

        public override void Clear()
        {
            base.Clear();
            Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
        }

        protected override void Hit()
        {
            IntValue--;
            M3Core.Instance.PuzzleValues.IncTarget(PuzzleTargetType.Tiles, TokenColor.All, 1);
            // A tractor pop strips every remaining layer. For example, at value 2 the first
            // decrement leaves 1 and the loop takes it to 0, crediting the Tiles target twice in
            // total.
            if (Cell.Token != null && Cell.Token.PopContext != null && Cell.Token.PopContext.byTractor)
            {
                while (IntValue > 0)
                {
                    IntValue--;
                    M3Core.Instance.PuzzleValues.IncTarget(PuzzleTargetType.Tiles, TokenColor.All, 1);
                }
            }
        }

        public override void Toggle()
        {
            base.Toggle();

            // Updates the Tiles target after the editor changes the tile value.
            M3EditorUtils.UpdateTarget(PuzzleTargetType.Tiles, true, true, false);
        }

        public override string MechanicKey { get { return "TileCell"; } }
        /// <summary>
        /// Allows three values: 0 for no tile, and 1 (gold) or 2 (silver) layers.
        /// </summary>
        public override int ValuesLimit { get { return 3; } }
    }
}
