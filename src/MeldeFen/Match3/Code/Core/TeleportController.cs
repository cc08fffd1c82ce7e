using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;

namespace MeldeFen.Match3.Code.Core
{
    /// <summary>
    /// Pairs teleport entry and exit cells by their teleport number. Gravity moves the token
    /// resting on an entry to the exit of the same number instead of spawning a new one there.
    /// </summary>
    public class TeleportController
    {
        public class Teleporter
        {
            public CellController In;
            public CellController Out;
        }

        private readonly M3Core _core;

        public readonly Dictionary<int, Teleporter> Teleporters = new Dictionary<int, Teleporter>();

        public TeleportController(M3Core core)
        {
            _core = core;
        }

        /// <summary>
        /// Rebuilds the pairs from the board; a number that has only an entry or only an exit
        /// gets a teleporter with the other end null.
        /// </summary>
        public void UpdateTeleports()
        {
            Teleporters.Clear();
            foreach (var cell in _core.Cells.Values)
            {
                if (cell["TeleportEntry"] > 0)
                {
                    GetTeleporter(cell.GetMechanic<TeleportEntryCellIntMechanic>().TeleportNumber).In = cell;
                }
                if (cell["TeleportExit"] > 0)
                {
                    GetTeleporter(cell.GetMechanic<TeleportExitCellIntMechanic>().TeleportNumber).Out = cell;
                }
            }
        }

        private Teleporter GetTeleporter(int number)
        {
            Teleporter teleporter;
            if (!Teleporters.TryGetValue(number, out teleporter))
            {
                teleporter = new Teleporter();
                Teleporters[number] = teleporter;
            }
            return teleporter;
        }

        public void Clear()
        {
            Teleporters.Clear();
        }
    }
}
