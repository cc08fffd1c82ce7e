/*
 * Spreads carpet across cells as tokens pop and keeps the Carpet target in step. When any popped
 * token sits on a carpeted cell, every popped token's cell gets Carpet set to 1, and the target
 * and its view are refreshed. For a bomb pop, the spread only counts when the bomb's host cell is
 * itself carpeted. A pop caused by a smart rocket standing on carpet carpets the popped cell. Any
 * cell modification that leaves a cell carpeted also refreshes the target.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class CarpetMechanicNode: MechanicNode<CarpetMechanicNode>
    {
        [PoolIt(Preload = 30)]
        public Transform[] Covers;

        private void OnEnable()
        {
            CellController.OnPopEvent += OnPopEvent;
            CellController.CellModifiedEvent += OnCellModified;
        }

        private void OnDisable()
        {
            CellController.OnPopEvent -= OnPopEvent;
            CellController.CellModifiedEvent -= OnCellModified;
        }

        private void OnCellModified(CellController cell)
        {
            if (cell["Carpet"] > 0)
            {
                M3EditorUtils.UpdateTarget(PuzzleTargetType.Carpet, true, true, false);
            }
        }

        private static void OnPopEvent(CellController cellArg, M3Core.PopContext popContext)
        {
            bool isCovered = false;

            bool isHostBomb = popContext.IsHostBomb();
            
            // Non-bomb pops always scan the popped tokens. A bomb on a plain cell never spreads
            // carpet, even if its blast hits carpeted cells.
            if (!isHostBomb || M3Core.Instance.Cells[popContext.host.Point]["Carpet"] > 0)
            {
                // One carpeted token is enough, so the scan stops at the first hit.
                foreach (AbstractToken abstractToken in popContext.tokens)
                {
                    if (M3Core.Instance.Cells[abstractToken.Point]["Carpet"] > 0)
                    {
                        isCovered = true;
                        break;
                    }
                }
            }
            
            // This check does not depend on isCovered. A smart rocket resting on carpet carpets
            // the cell passed to the handler.
            if (popContext.bySmartRocket && M3Core.Instance.Cells[popContext.smartRocket.Point]["Carpet"] > 0)
            {
                M3Core.Instance.Cells[cellArg.Point]["Carpet"] = 1;
            }
            
            if (isCovered)
            {
                // Every popped token's cell is carpeted, including cells that already were.
                foreach (AbstractToken abstractToken in popContext.tokens)
                {
                    M3Core.Instance.Cells[abstractToken.Point]["Carpet"] = 1;
                }

                M3EditorUtils.UpdateTarget(PuzzleTargetType.Carpet, false, false, false);
                M3Core.Instance.UpdateTargetsView();
            }
        }
    }
}
