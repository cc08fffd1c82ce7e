/*
 * Spawns items from a prefab under this object, keeps them in order and, after each addition,
 * re-lays out every item along one line. Clear destroys the spawned objects and empties the list;
 * it does not lay anything out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Items.Common {
    /// <summary>
    /// A list of items spawned from Prefab under this object and laid out Spacing apart along
    /// Layout (downwards when vertical), from this object or centred on it, in Direction.
    /// </summary>
    public class ItemsController<T> : MonoBehaviour where T : ItemController {
        public T Prefab;
        public ItemsLayout Layout;
        public ItemsAlignment Alignment;
        public ItemsDirection Direction;
        public float Spacing = 100f;

        private readonly List<T> _items = new List<T>();

        public List<T> Items {
            get { return _items; }
        }

        public T AddOne() {
            return AddOne(Prefab);
        }

        public T AddOne(T prefab) {
            var item = Instantiate(prefab, transform);
            // The copy keeps the prefab's active state, so an inactive prefab still yields a shown
            // item.
            item.gameObject.SetActive(true);
            _items.Add(item);
            Arrange();
            return item;
        }

        public void Clear() {
            foreach (var item in _items) {
                // Items already destroyed elsewhere compare equal to null in Unity and are
                // skipped.
                if (item != null) {
                    Destroy(item.gameObject);
                }
            }
            _items.Clear();
        }

        private void Arrange() {
            var sign = Direction == ItemsDirection.Inverse ? -1f : 1f;
            // Centred, 3 items start at -1, giving offsets -100, 0 and 100 at Spacing 100; 2 items
            // give -50 and 50.
            var first = Alignment == ItemsAlignment.Center ? -(_items.Count - 1) / 2f : 0f;
            for (var i = 0; i < _items.Count; i++) {
                var offset = sign * (first + i) * Spacing;
                _items[i].transform.localPosition = Layout == ItemsLayout.Horizontal
                    ? new Vector3(offset, 0f, 0f)
                    : new Vector3(0f, -offset, 0f);
            }
        }
    }
}
