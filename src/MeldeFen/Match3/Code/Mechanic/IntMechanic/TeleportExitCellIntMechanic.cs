/*
 * Marks a cell as a teleport exit. Its on/off value shows or removes the "teleportExitMark" part
 * at local z -0.2. While the mechanic exists, it listens to the cell's toolbar-tile event and
 * moves the cell to local y -55.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public class TeleportExitCellIntMechanic : TeleportCellIntMechanic
    {
        public TeleportExitCellIntMechanic(CellController cell) : base(cell)
        {
            // The subscription lasts until Clear removes it. Without that removal, a cleared
            // mechanic would keep moving the cell on later toolbar updates.
            cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
        }

        protected override void UpdateMechanicView()
        {
            AbstractToken.UpdateTokenPartView(
                Cell.parts, BoolValue,
                "teleportExitMark", Cell.transform,
                AbstractMechanicNode<TeleportMechanicNode>.Instance.ExitMark,
                AbstractToken.SimplyRemovePart,
                z: -0.2f);
        }

        public void UpdateForToolbarTileView()
        {
            // The entry mechanic uses the mirrored offset of +55.
            Cell.transform.SetLocalY(-55);
        }

        public override void Clear()
        {
            base.Clear();
            // Undoes the constructor's subscription once the base state has been cleared.
            Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
        }

        public override string MechanicKey { get { return "TeleportExit"; } }
        public override int ValuesLimit { get { return 2; } }
    }
}
