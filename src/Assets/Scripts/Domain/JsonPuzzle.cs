/*
 * Puzzle data: grid size, placed entities and solutions keyed by "x,y" finish positions.
 * FilterSolutions drops solutions flagged skip, except in the editor. OrderSolutions then moves
 * the solution ending on the Finish entity to the front, but only if nothing was dropped.
 * GetSolutionFinishPoint indexes that ordered list and parses the key back into a grid point.
 */
using System.Collections.Generic;
using System.Linq;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Grids;

namespace Assets.Scripts.Domain
{
    public class JsonPuzzle
    {
        public int gridX;
        public int gridY;
        public List<JsonMapEntity> mapEntities = new List<JsonMapEntity>();
        public List<int[]> solution = new List<int[]>();
        public Dictionary<string, JsonSolution> solutions = new Dictionary<string, JsonSolution>();
        /// <summary>
        /// Set as soon as any solution is removed; it turns off the Finish-first reordering in
        /// OrderSolutions.
        /// </summary>
        private bool hasFilter = false;

        public JsonMapEntity GetByPoint(int[] point, string namePart)
        {
            // Matches an exact position and a name containing namePart as a substring; returns
            // null when nothing matches.
            return mapEntities.Find(entity => entity.position[0].Equals(point[0]) &&
                                              entity.position[1].Equals(point[1]) && entity.name.Contains(namePart));
        }

        public void FilterSolutions()
        {
            if (Settings.Instance.isEditor)
            {
                return;
            }

            // Keys are gathered first, because removing from the dictionary while enumerating it
            // would throw.
            var keysToRemove = new HashSet<string>();
            foreach(var pair in solutions.Where(s => s.Value.skip))
            {
                keysToRemove.Add(pair.Key);
            }
            foreach(var key in keysToRemove)
            {
                solutions.Remove(key);
                hasFilter = true;
            }
        }

        public List<KeyValuePair<string, JsonSolution>> OrderSolutions()
        {
            var pairs = solutions.ToList();
            if (pairs.Count > 0 && !hasFilter)
            {
                // Takes the first entity named exactly "Finish"; if there is none, indexing the
                // empty list throws.
                var finish = mapEntities.Where(entity => entity.name.Equals("Finish")).ToList()[0];
                var finishKey = finish.position[0] + "," + finish.position[1];
                var first = pairs.Find(pair => pair.Key.Equals(finishKey));
                pairs.Remove(first);
                pairs.Insert(0, first);
            }
            return pairs;
        }

        public RectPoint GetSolutionFinishPoint(int solutionVariant)
        {
            // The variant counts into the ordered list, so variant 0 is the Finish solution when
            // nothing was filtered; a key of "3,5" gives point (3,5).
            var solutions = OrderSolutions();
            var finish = solutions[solutionVariant].Key.Split(new char[] {','});
            return new RectPoint(int.Parse(finish[0]), int.Parse(finish[1]));
        }
    }
}
