/*
 * Keeps the spawned item entries in display order and places each one from its index and the
 * stored total alone, so every insert or removal repositions them all. Spawning and despawning use
 * Spawner and Despawner when set, else Instantiate of ItemPrefab and Destroy. Clear despawns
 * everything and resets the total without rearranging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.TK2DEasyBinding.Core;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
    /// <summary>
    /// A bound list: items are spawned from ItemPrefab (or Spawner) under this object and laid out
    /// Step apart along Axis, downwards for Y; with a total, the row is centred on this object.
    /// </summary>
    public class tk2dItemsBinding : tk2dBinding, IItemsBinding
    {
        public GameObject ItemPrefab;
        public Axis Axis;
        public float Step = 100f;

        private readonly List<tk2dItemBinding> _itemBindings = new List<tk2dItemBinding>();
        /// <summary>
        /// Last positive total given to InsertItem, or zero. Zero lays items out from this object
        /// instead of centring them. Only Clear resets it.
        /// </summary>
        private int _total;

        public List<tk2dItemBinding> ItemBindings
        {
            get { return _itemBindings; }
        }

        public Func<GameObject> Spawner { get; set; }
        public Action<Transform> Despawner { get; set; }

        public tk2dItemBinding InsertItem(int index, object item, Action<AllBindings> handler = null, int total = 0)
        {
            GameObject go;
            if (Spawner != null)
            {
                go = Spawner();
                // Passing false keeps the spawned object's local values, so Arrange alone decides
                // where it sits.
                go.transform.SetParent(transform, false);
            }
            else
                go = Instantiate(ItemPrefab, transform);
            go.SetActive(true);

            var itemBinding = new tk2dItemBinding(go);
            _itemBindings.Insert(index, itemBinding);
            // The fields are bound before handler runs, so the handler sees the filled bindings.
            itemBinding.SetItem(item);
            if (handler != null)
                handler(itemBinding.Bindings);
            if (total > 0)
                _total = total;
            // Inserting shifts the index of every later item, so all positions are recomputed.
            Arrange();
            return itemBinding;
        }

        public void RemoveItem(tk2dItemBinding itemBinding)
        {
            _itemBindings.Remove(itemBinding);
            Despawn(itemBinding);
            Arrange();
        }

        public void Clear()
        {
            // No Arrange follows, since the list is left empty.
            foreach (var itemBinding in _itemBindings)
                Despawn(itemBinding);
            _itemBindings.Clear();
            _total = 0;
        }

        public tk2dItemBinding Find(object item)
        {
            return _itemBindings.FirstOrDefault(b => Equals(b.Item, item));
        }

        public Vector3 GetLocalPosition(int index, int total)
        {
            // With total 3 and Step 100, indices 0, 1 and 2 give -100, 0 and 100. With total 4
            // they give -150, -50, 50 and 150. With total 0, index 2 gives 200.
            var offset = (total > 0 ? index - (total - 1) / 2f : index) * Step;
            // On Y the offset is negated, so later items go down.
            return Axis == Axis.X ? new Vector3(offset, 0f, 0f) : new Vector3(0f, -offset, 0f);
        }

        public void RestorePosition(tk2dItemBinding itemBinding)
        {
            itemBinding.GameObject.transform.localPosition = GetLocalPosition(_itemBindings.IndexOf(itemBinding), _total);
        }

        private void Arrange()
        {
            foreach (var itemBinding in _itemBindings)
                RestorePosition(itemBinding);
        }

        private void Despawn(tk2dItemBinding itemBinding)
        {
            var root = itemBinding.GameObject.transform;
            if (Despawner != null)
                Despawner(root);
            else
                Destroy(root.gameObject);
        }
    }
}
