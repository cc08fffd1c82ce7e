/*
 * Pools lists for reuse: the constructor stocks count lists of capacity 10, Spawn takes the oldest
 * stored list or makes a new one when none remain, and Despawn stores one back.
 */
using System.Collections.Generic;

namespace Assets.MeldeFen.Match3
{
    public class ListPool<T>
    {
        private readonly List<List<T>> lists = new List<List<T>>();

        public ListPool(int count)
        {
            for (int i = 0; i < count; i++)
            {
                lists.Add(new List<T>(10));
            }
        }

        public List<T> Spawn()
        {
            if (lists.Count == 0)
            {
                return new List<T>();
            }

            var result = lists[0];
            lists.RemoveAt(0);

            return result;
        }

        public void Despawn(List<T> list)
        {
            lists.Add(list);
        }
    }
}
