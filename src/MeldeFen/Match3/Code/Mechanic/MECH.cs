/*
 * String keys that name each mechanic, and a factory that builds a new mechanic instance from a
 * key and its owner. The object overload picks the token or cell factory from the owner's runtime
 * type. Each factory throws ArgumentOutOfRangeException for a key outside its own group. These
 * keys also index saved mechanic arguments, as in args.mechArgs[MechanicKey], so changing a value
 * breaks loading of existing level data.
 */
using System;
using MeldeFen.Match3.Code.Mechanic.CustomMechanic;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.IntMechanic;

namespace MeldeFen.Match3.Code.Mechanic
{
    public static class MECH
    {
        /// <summary>
        /// Token mechanic keys, handled only by the token factory.
        /// </summary>
        public const string Flasher = "Flasher";
        public const string Ice = "Ice";
        public const string Fixator = "Fixator";
        public const string Crate = "Crate";
        public const string Snow = "Snow";
        public const string Beetle = "Beetle";
        public const string Dirt = "Dirt";
        
        
        /// <summary>
        /// Cell mechanic keys, handled only by the cell factory.
        /// </summary>
        public const string ArrowCell = "ArrowCell";
        public const string TreasureCell = "TreasureCell";
        public const string RocketTreasureCell = "RocketTreasureCell";
        public const string CellDividers = "CellDividers";
        public const string ProductiveCell = "ProductiveCell";
        public const string CoverCell = "CoverCell";
        public const string PathCell = "PathCell";
        public const string HollowCell = "HollowCell";
        public const string EggExit = "EggExit";
        public const string TeleportExit = "TeleportExit";
        public const string TeleportEntry = "TeleportEntry";
        public const string FixedColorCell = "FixedColorCell";
        public const string TileCell = "TileCell";
        public const string TopCoverCell = "TopCoverCell";
        public const string Carpet = "Carpet";

        /// <summary>
        /// Generator is also a cell key.
        /// </summary>
        public const string Generator = "Generator";

        public static IMechanic GetByKey(string key, object obj)
        {
            // Tokens are checked first, then cells; any other owner yields null instead of an
            // exception.
            var tok = obj as AbstractToken;
            if (tok != null)
                return GetByKey(key, tok);

            var cell = obj as CellController;
            if (cell != null)
                return GetByKey(key, cell);
            
            return null;
        }

        public static IMechanic GetByKey(string key, AbstractToken token)
        {
            switch (key)
            {
                case Flasher: return new FlasherIntMechanic(token);
                case Ice: return new IceIntMechanic(token);
                case Fixator: return new FixatorIntMechanic(token);
                case Crate: return new CrateIntMechanic(token);
                case Snow: return new SnowIntMechanic(token);
                case Beetle: return new BeetleIntMechanic(token);
                case Dirt: return new DirtIntMechanic(token);
            }

            // Reached by an unknown key or a cell key passed with a token.
            throw new ArgumentOutOfRangeException("key");
        }
        
        /// <summary>
        /// Private, so cell mechanics are built only through the object overload.
        /// </summary>
        private static IMechanic GetByKey(string key, CellController cell)
        {
            switch (key)
            {
                case ArrowCell: return new ArrowCellIntMechanic(cell);
                case TreasureCell: return new TreasureCellIntMechanic(cell);
                case CellDividers: return new CellDividersMechanic(cell);
                case ProductiveCell: return new ProductiveCellIntMechanic(cell);
                case CoverCell: return new CoverCellIntMechanic(cell);
                case PathCell: return new PathCellIntMechanic(cell);
                case HollowCell: return new HollowCellIntMechanic(cell);
                case EggExit: return new EggExitCellIntMechanic(cell);
                case TeleportExit: return new TeleportExitCellIntMechanic(cell);
                case TeleportEntry: return new TeleportEntryCellIntMechanic(cell);
                case FixedColorCell: return new FixedColorCellIntMechanic(cell);
                case TileCell: return new TileCellIntMechanic(cell);
                case RocketTreasureCell: return new RocketsTreasureCellIntMechanic(cell);
                case TopCoverCell: return new TopCoverCellIntMechanic(cell);
                case Carpet: return new CarpetCellIntMechanic(cell);
                case Generator: return new GeneratorCellIntMechanic(cell);
            }
            
            // Reached by an unknown key or a token key passed with a cell.
            throw new ArgumentOutOfRangeException("key");
        }
    }
}
