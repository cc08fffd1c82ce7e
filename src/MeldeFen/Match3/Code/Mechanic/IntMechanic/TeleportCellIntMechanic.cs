/*
 * Forms the shared base of teleport entry and exit cells. It adds a teleport number on top of the
 * cell's int value. The number is loaded from and saved to the level arguments under the
 * mechanic's key, and every change is pushed to the teleport UI for the cell. Editor toggles and
 * the shift plus/minus steps then ask the teleport controller to update the teleports.
 */
using Assets.Scripts.Json;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public abstract class TeleportCellIntMechanic : AbstractCellIntMechanic
    {
        int _teleportNumber;

        protected TeleportCellIntMechanic(CellController cell) : base(cell) { }

        public int TeleportNumber
        {
            get { return _teleportNumber; }
            set
            {
                // The number is clamped to at least 1, so Clear assigning 0 actually stores 1.
                // Every assignment, including loading, also updates the cell's teleport UI.
                _teleportNumber = Mathf.Clamp(value, 1, int.MaxValue);
                M3Core.Instance.TechUtils.UpdateTeleportUI(Cell, _teleportNumber);
            }
        }

        protected override void LoadArgsInternal(JsonArgs args)
        {
            base.LoadArgsInternal(args);
            TeleportNumber = args.mechArgs[MechanicKey]["teleportNumber"];
        }

        public override void SetArgs(JsonArgs args)
        {
            base.SetArgs(args);
            // A cell whose value is 0 saves no teleport number, so only active teleports carry one
            // in the saved arguments.
            if (IntValue == 0) return;

            args.mechArgs[MechanicKey]["teleportNumber"] = TeleportNumber;
        }

        public override void Clear()
        {
            base.Clear();
            TeleportNumber = 0;
        }

        public override void Toggle()
        {
            base.Toggle();
            M3Core.Instance.TeleportController.UpdateTeleports();
        }

        public override void OnShiftPlus()
        {
            // Editor steps stay within 1..15. At 15, plus leaves it at 15; at 1, minus leaves it
            // at 1.
            TeleportNumber = Mathf.Clamp(TeleportNumber + 1, 1, 15);
            M3Core.Instance.TeleportController.UpdateTeleports();
            M3Core.Instance.EditorUtils.OnChange();
        }

        public override void OnShiftMinus()
        {
            TeleportNumber = Mathf.Clamp(TeleportNumber - 1, 1, 15);
            M3Core.Instance.TeleportController.UpdateTeleports();
            M3Core.Instance.EditorUtils.OnChange();
        }
    }
}
