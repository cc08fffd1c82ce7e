/*
 * Keeps items unique and in insertion order by pairing a dictionary from each item to its list
 * node with a linked list that holds the order. Every add, remove and clear updates both together,
 * so lookups go through the dictionary while enumeration and copying walk the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Assets.MeldeFen.Match3
{
    /// <summary>
    /// A set that enumerates its items in the order they were first added. Adding an item that is
    /// already present keeps its first place.
    /// </summary>
    public class OrderedSet<T> : ICollection<T>
    {
        /// <summary>
        /// Both collections must always hold the same items; Count reads only this one.
        /// </summary>
        private readonly Dictionary<T, LinkedListNode<T>> nodes = new Dictionary<T, LinkedListNode<T>>();
        private readonly LinkedList<T> items = new LinkedList<T>();

        public int Count
        {
            get { return nodes.Count; }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Returns false when the item was already in the set.
        /// </summary>
        public bool Add(T item)
        {
            // A null item throws here from the dictionary, before the list is touched.
            if (nodes.ContainsKey(item))
            {
                return false;
            }
            // The node AddLast returns is kept so Remove can unlink it without searching the list.
            nodes.Add(item, items.AddLast(item));
            return true;
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public void AddRange(IEnumerable<T> range)
        {
            foreach (var item in range)
            {
                Add(item);
            }
        }

        public bool Remove(T item)
        {
            LinkedListNode<T> node;
            if (!nodes.TryGetValue(item, out node))
            {
                return false;
            }
            nodes.Remove(item);
            items.Remove(node);
            return true;
        }

        public bool Contains(T item)
        {
            return nodes.ContainsKey(item);
        }

        public void Clear()
        {
            nodes.Clear();
            items.Clear();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Adding or removing while enumerating makes the list's enumerator throw.
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
