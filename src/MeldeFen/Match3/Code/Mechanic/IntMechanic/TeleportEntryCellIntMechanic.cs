/*
 * Marks a cell as a teleport entry. Its on/off value shows or removes the "teleportEntryMark" part
 * at local z -0.2. While the mechanic exists, it listens to the cell's toolbar-tile event and
 * moves the cell to local y 55.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public class TeleportEntryCellIntMechanic : TeleportCellIntMechanic
    {
        public TeleportEntryCellIntMechanic(CellController cell) : base(cell)
        {
            // The subscription lasts until Clear removes it. Without that removal, a cleared
            // mechanic would keep moving the cell on later toolbar updates.
            cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
        }

        protected override void UpdateMechanicView()
        {
            AbstractToken.UpdateTokenPartView(
                Cell.parts, BoolValue,
                "teleportEntryMark", Cell.transform,
                AbstractMechanicNode<TeleportMechanicNode>.Instance.EntryMark,
                AbstractToken.SimplyRemovePart,
                z: -0.2f);
        }

        public void UpdateForToolbarTileView()
        {
            // The exit mechanic uses the mirrored offset of -55.
            Cell.transform.SetLocalY(55);
        }

        public override void Clear()
        {
            base.Clear();
            // Undoes the constructor's subscription once the base state has been cleared.
            Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
        }

        public override string MechanicKey { get { return "TeleportEntry"; } }
        public override int ValuesLimit { get { return 2; } }
    }
}
