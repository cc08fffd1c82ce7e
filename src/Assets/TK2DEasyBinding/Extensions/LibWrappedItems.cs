using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.Extensions
{
    /// <summary>
    /// Keeps a bound list (at PathExpression) showing one item per key: the key's text, whether it
    /// is checked, its picture (a copy of GetGOByTarget's object) and its click.
    /// </summary>
    public abstract class LibWrappedItems<T>
    {
        /// <summary>
        /// What one item shows; its fields bind to the item's children of the same names.
        /// </summary>
        public class WrappedItemView
        {
            public string Text;
            public bool IsChecked;
            public Action<tk2dOnClickBinding> OnClick;
        }

        protected readonly Dictionary<T, tk2dItemBinding> _itemBindings = new Dictionary<T, tk2dItemBinding>();

        protected abstract Expression<Func<object>> PathExpression { get; }

        /// <summary>
        /// Puts a copy of go under the item's child "Sprite".
        /// </summary>
        protected virtual void SetPicture(tk2dItemBinding item, GameObject go)
        {
            if (go == null)
                return;
            var picture = UnityEngine.Object.Instantiate(go, item.GameObject.transform.Find("Sprite"));
            picture.transform.localPosition = Vector3.zero;
        }

        protected virtual void OnClick(tk2dOnClickBinding binding, GameObject go, T key)
        {
        }

        protected virtual GameObject GetGOByTarget(T key)
        {
            return null;
        }

        protected virtual string GetTextByTarget(T key)
        {
            return key.ToString();
        }

        protected virtual bool IsChecked(T key)
        {
            return false;
        }

        public virtual void Clear()
        {
            EasyBinding.Instance.Clear(PathExpression);
            _itemBindings.Clear();
        }

        /// <summary>
        /// Shows exactly these keys, in this order of first appearance: missing ones are added,
        /// present ones redrawn and the others removed.
        /// </summary>
        public void UpdateItems(List<T> keys)
        {
            foreach (var key in _itemBindings.Keys.Where(k => !keys.Contains(k)).ToList())
            {
                EasyBinding.Instance.RemoveItem(PathExpression, _itemBindings[key].Item);
                _itemBindings.Remove(key);
            }
            foreach (var key in keys)
                UpdateItem(key);
        }

        /// <summary>
        /// Redraws the key's item, adding it first if it is not shown yet.
        /// </summary>
        protected void UpdateItem(T key)
        {
            tk2dItemBinding item;
            if (_itemBindings.TryGetValue(key, out item))
            {
                var view = (WrappedItemView)item.Item;
                view.Text = GetTextByTarget(key);
                view.IsChecked = IsChecked(key);
                item.SetItem(view);
                return;
            }
            var go = GetGOByTarget(key);
            item = EasyBinding.Instance.AddItem(PathExpression, new WrappedItemView
            {
                Text = GetTextByTarget(key),
                IsChecked = IsChecked(key),
                OnClick = binding => OnClick(binding, go, key)
            });
            _itemBindings[key] = item;
            SetPicture(item, go);
        }

        protected void print(object message)
        {
            Debug.Log(message);
        }
    }
}
