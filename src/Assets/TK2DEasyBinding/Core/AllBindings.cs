using System.Collections.Generic;
using System.Linq;
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.TK2DEasyBinding.Core
{
    /// <summary>
    /// A set of bindings looked up by path: either every binding in the loaded scenes, on active
    /// and inactive objects alike (so closed views are reached), or the bindings of one list item
    /// (not those of the items of a list nested in it).
    /// </summary>
    public class AllBindings
    {
        internal static readonly AllBindings Scene = new AllBindings(null);

        // Null for the scene, which is searched afresh on every lookup.
        private readonly List<tk2dBinding> _bindings;

        private AllBindings(List<tk2dBinding> bindings)
        {
            _bindings = bindings;
        }

        private IEnumerable<tk2dBinding> Bindings
        {
            get { return _bindings ?? (IEnumerable<tk2dBinding>)Object.FindObjectsOfType<tk2dBinding>(true); }
        }

        internal static AllBindings Of(GameObject item)
        {
            var all = new AllBindings(new List<tk2dBinding>());
            all.Collect(item.transform, true);
            return all;
        }

        private void Collect(Transform transform, bool isItemRoot)
        {
            _bindings.AddRange(transform.GetComponents<tk2dBinding>());
            // The items of a nested list have bindings of their own.
            if (!isItemRoot && transform.GetComponent<tk2dItemsBinding>() != null)
                return;
            foreach (Transform child in transform)
                Collect(child, false);
        }

        internal tk2dBinding[] GetAll(string path)
        {
            return Bindings.Where(b => b != null && b.Path == path).ToArray();
        }

        /// <summary>
        /// The first live binding with this path, or null.
        /// </summary>
        public tk2dBinding Get(string path)
        {
            return Bindings.FirstOrDefault(b => b != null && b.Path == path);
        }

        /// <summary>
        /// Shows value on every binding whose path is the field name, as a list item's field would.
        /// </summary>
        public void SetAll(string fieldName, object value)
        {
            foreach (var binding in GetAll(fieldName))
                binding.SetValue(value);
        }
    }
}
