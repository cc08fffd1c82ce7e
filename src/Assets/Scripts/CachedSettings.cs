/*
 * Keeps random cosmetic choices per level name, and per grid point within a level, in static
 * dictionaries. The same level and point give the same values for the rest of the run. Each getter
 * first creates the level's entry if it is missing, then draws the value on first request and
 * caches it.
 */
using System.Collections.Generic;
using Gamelogic.Grids;
using UnityEngine;


namespace Assets.Scripts {

public static class CachedSettings {
    /// <summary>
    /// Static and never cleared here, so cached values last for the whole run.
    /// </summary>
    public static Dictionary<string, CachedLevelSettings> levels = new Dictionary<string, CachedLevelSettings>();

    public static int GetFireworkNumber(string levelName) {
        if (!levels.ContainsKey(levelName)) {
            levels.Add(levelName, new CachedLevelSettings());
        }
        return levels[levelName].fireworkNumber;
    }
    public static int GetCheckerNumber(string levelName, RectPoint point) {
        if (!levels.ContainsKey(levelName)) {
            levels.Add(levelName, new CachedLevelSettings());
        }
        var dic = levels[levelName].checkers;
        if (!dic.ContainsKey(point)) {
            // The integer Random.Range excludes its upper bound, so this draws 1 to 4.
            dic.Add(point, Random.Range(1, 4 + 1));
        }
        return dic[point];
    }

    public static int[] GetEyesValues(string levelName, RectPoint point) {
        if (!levels.ContainsKey(levelName)) {
            levels.Add(levelName, new CachedLevelSettings());
        }
        var dic = levels[levelName].eyes;
        if (!dic.ContainsKey(point)) {
            // Draws 1 or 2. Only eyes index 1 gets a random pupils index of 1 or 2; index 2 always
            // gets 1.
            var eyesIndex = Random.Range(1, 3);
            var eyesPupilsIndex = eyesIndex == 1 ? Random.Range(1, 3) : 1;
            dic.Add(point, new[] { eyesIndex, eyesPupilsIndex });
        }
        return dic[point];
    }
}

public class CachedLevelSettings {
    /// <summary>
    /// Drawn once per level when its settings object is created, so a value from 0 to 3.
    /// </summary>
    public readonly int fireworkNumber = Random.Range(0, 4);
    public readonly Dictionary<RectPoint, int> checkers = new Dictionary<RectPoint, int>();
    public readonly Dictionary<RectPoint, int[]> eyes = new Dictionary<RectPoint, int[]>();
}

}
