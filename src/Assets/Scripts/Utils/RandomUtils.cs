/*
 * Picks one element from a sequence in a single pass, each with a chance proportional to its
 * weight; an empty sequence yields default(T).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class RandomUtils
    {
        public static T Random<T>(this IEnumerable<T> enumerable, Func<T, int> weightFunc)
        {
            var totalChance = 0;
            var result = default(T);
            foreach (var el in enumerable)
            {
                var currentChance = weightFunc(el);
                // The int Range excludes its upper bound, so with weights 1 then 3 the second
                // element replaces the first when the roll over 0..3 lands on 1, 2 or 3.
                var rng = UnityEngine.Random.Range(0, totalChance + currentChance);
                if (rng >= totalChance)
                {
                    result = el;
                }
                totalChance += currentChance;
            }

            return result;
        }
    }
}
