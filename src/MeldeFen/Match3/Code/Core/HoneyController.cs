namespace MeldeFen.Match3.Code.Core
{
    /// <summary>
    /// Keeps the honey state shared by honey pieces and combs for the current level.
    /// </summary>
    public class HoneyController
    {
        private readonly M3Core _core;

        /// <summary>
        /// Set when a move popped honey; honey and combs read and reset it so honey does not
        /// spread after such a move.
        /// </summary>
        public static bool KilledHoney { get; set; }

        public HoneyController(M3Core core)
        {
            _core = core;
        }

        public void Clear()
        {
            KilledHoney = false;
        }
    }
}
