/*
 * Index data for the puzzle set: puzzle counts and lookup tables for solutions per level,
 * pack-part info and floor sizes. It also gives a floor-size lookup with a fallback and a star
 * total over all pack parts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Domain
{
    public class JsonIndex
    {
        public int totalPuzzles;
        public int totalM3Puzzles;
        public Dictionary<string, int> solutionsOnLevels = new Dictionary<string, int>();
        public Dictionary<string, JsonPackPartInfo> packPartInfos = new Dictionary<string, JsonPackPartInfo>();
        public Dictionary<string, int> floorSizes = new Dictionary<string, int>();

        public int GetFloorSizeByKey(string key)
        {
            if (!floorSizes.ContainsKey(key))
            {
                Debug.LogWarning("[index.json] No size of floor with key: " + key);
                // A missing key does not throw; it logs a warning and falls back to a size of 9.
                return 9;
            }
            return floorSizes[key];
        }

        public int GetStarsNumber()
        {
            // Adds up each pack part's one-, two- and three-star level counts; an empty dictionary
            // gives 0.
            return packPartInfos.Sum(pair => pair.Value.GetStarsNumber());
        }
    }
}
