using System.Reflection;
using Assets.TK2DEasyBinding.Core;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
    /// <summary>
    /// One spawned item of a bound list: the item object, its root (a tk2dUILayout) and the
    /// bindings inside it, which show the item's public fields by name.
    /// </summary>
    public class tk2dItemBinding
    {
        public tk2dItemBinding(GameObject root)
        {
            var layout = root.GetComponent<tk2dUILayout>();
            GameObject = layout != null ? layout : root.AddComponent<tk2dUILayout>();
            Bindings = AllBindings.Of(root);
        }

        public tk2dUILayout GameObject { get; private set; }

        public object Item { get; private set; }

        public AllBindings Bindings { get; private set; }

        /// <summary>
        /// Binds item to this entry: each public field goes to the bindings whose path is the
        /// field's name, e.g. LevelItemView.Text to the child with Path "Text".
        /// </summary>
        public void SetItem(object item)
        {
            Item = item;
            if (item == null)
                return;
            foreach (var field in item.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                Bindings.SetAll(field.Name, field.GetValue(item));
        }
    }
}
