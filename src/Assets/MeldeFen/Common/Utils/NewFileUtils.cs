using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.MeldeFen.Common.Utils
{
    public static class NewFileUtils
    {
        public static string persistentDataPath
        {
            get { return Application.persistentDataPath; }
        }

        /// <summary>
        /// Reads the persistent copies of file that SafeWrite leaves (the file, its ".bak" and an
        /// unfinished ".tmp") and returns the one with the highest score. A missing or unreadable
        /// copy is scored as null; on a tie the earlier copy wins.
        /// </summary>
        public static T GetBestPersistentFile<T>(string file, System.Func<T, int> score)
        {
            var best = default(T);
            var bestScore = int.MinValue;
            foreach (var name in new[] { file, file + ".bak", file + ".tmp" })
            {
                var path = Path.Combine(persistentDataPath, name);
                var copy = default(T);
                if (File.Exists(path))
                {
                    try
                    {
                        copy = FileUtils_M3Core.Deserialize<T>(File.ReadAllText(path));
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarning("Unreadable " + name + ": " + e.Message);
                    }
                }
                var copyScore = score(copy);
                if (copyScore > bestScore)
                {
                    best = copy;
                    bestScore = copyScore;
                }
            }
            return best;
        }
    }
}
