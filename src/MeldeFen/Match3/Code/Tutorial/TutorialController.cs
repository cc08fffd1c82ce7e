using Assets.MeldeFen.Match3;
using UnityEngine;

namespace MeldeFen.Match3.Code.Tutorial
{
    /// <summary>
    /// The first level's tutorial: the instructor appears and a finger shows a swap that makes a
    /// line. The player's first swap ends it.
    /// </summary>
    public class TutorialController
    {
        private const float Z = -20f;

        private InstructorController _instructor;
        private FingerController _finger;

        /// <summary>
        /// Runs when a level has loaded. Nothing is shown on other levels, when the scene has no
        /// tutorial prefabs, or when the board, still to be filled, offers no swap yet.
        /// </summary>
        public void Start()
        {
            Clear();
            var core = M3Core.Instance;
            var prefabs = M3Prefabs.Instance;
            if (!IsFirstLevel(core.puzzleName) || prefabs.instructorBlock == null || prefabs.instructorFinger == null)
            {
                return;
            }
            var move = core.Scanner.ScanFor2();
            if (move == null)
            {
                return;
            }

            _instructor = Object.Instantiate(prefabs.instructorBlock, core.Transform);
            _finger = Object.Instantiate(prefabs.instructorFinger, core.Transform);
            var from = core.map[move.one];
            var to = core.map[move.GetKeyPoint()];
            _finger.ShowSwap(new Vector3(from.x, from.y, Z), new Vector3(to.x, to.y, Z));
            core.OnSwapListeners.Add((p1, p2) => Clear());
        }

        /// <summary>
        /// Level names end in "-number"; the tutorial belongs to number 1.
        /// </summary>
        private static bool IsFirstLevel(string puzzleName)
        {
            int number;
            return puzzleName != null && int.TryParse(puzzleName.Substring(puzzleName.LastIndexOf('-') + 1), out number) && number == 1;
        }

        public void Clear()
        {
            if (_instructor != null)
            {
                Object.Destroy(_instructor.gameObject);
            }
            if (_finger != null)
            {
                Object.Destroy(_finger.gameObject);
            }
            _instructor = null;
            _finger = null;
        }
    }
}
