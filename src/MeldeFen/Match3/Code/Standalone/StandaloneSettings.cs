using UnityEngine;

namespace MeldeFen.Match3.Code.Standalone
{
    /// <summary>
    /// Settings asset of the level editor run on its own. When M3Core has one, level files are
    /// read and written under PuzzlesPersistentDataPath instead of Application.persistentDataPath.
    /// </summary>
    public class StandaloneSettings : ScriptableObject
    {
        public string PuzzlesPersistentDataPath;
    }
}
