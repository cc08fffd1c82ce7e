// What a scene must hold for a view to bind (the host builds it from the binding-key classes):
// - A key `() => ShopView.Hints` has the path "ShopView.Hints": key class name, ".", member name (an enum key likewise).
// - Each key used needs a GameObject carrying a tk2dBinding whose public string field Path holds that path: a
//   tk2dItemsBinding for a list, a tk2dOnClickBinding (with a tk2dUIItem) for a button; a text key also carries a
//   tk2dTextMesh (or TextMeshPro), a sprite key a tk2dBaseSprite. Visibility keys need nothing more.
// - A view X is a root GameObject named X carrying its handler (e.g. ShopViewHandler) and the binding "X.IsVisible";
//   its other keys' objects are its descendants (handlers also Find children such as "BlackBG" by name).
// - Bindings and handlers are found on inactive objects too: a view that starts closed is built inactive; views whose
//   handler opens itself in Start (TitleView, LevelsView, M3BoardView) are built active.
// - A list's ItemPrefab is a prefab whose root carries a tk2dUILayout and, for each public field of the item class given
//   to AddItem/InsertItem (e.g. LevelItemView: Text, IsLocked, OnClick), a descendant binding with Path = the field name.
//   Wrapped-item lists (LibWrappedItems) use Text, IsChecked, OnClick and a child "Sprite" for the picture.
using System;
using System.Linq;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Core
{
    /// <summary>
    /// Reaches the bound scene objects through key expressions such as () =&gt; ShopView.Hints.
    /// Setters act on every binding with the key's path; lookups take the first one.
    /// </summary>
    public class EasyBinding : EasySingleton<EasyBinding>, IBinding
    {
        public readonly AllBindings bindings = AllBindings.Scene;

        public static string PathOf(LambdaExpression expression)
        {
            var body = expression.Body;
            var unary = body as UnaryExpression;
            if (unary != null)
                body = unary.Operand;
            var member = body as MemberExpression;
            if (member != null)
                return member.Member.DeclaringType.Name + "." + member.Member.Name;
            var constant = body as ConstantExpression;
            if (constant != null && constant.Value is Enum)
                return constant.Value.GetType().Name + "." + constant.Value;
            throw new ArgumentException("Not a binding key: " + expression);
        }

        public static void SetItem<TItem>(tk2dItemBinding binding, TItem item)
        {
            binding.SetItem(item);
        }

        private tk2dBinding Find(LambdaExpression expression)
        {
            return bindings.Get(PathOf(expression));
        }

        private tk2dBinding[] FindAll(LambdaExpression expression)
        {
            return bindings.GetAll(PathOf(expression));
        }

        private tk2dItemsBinding Items(LambdaExpression expression)
        {
            return FindAll(expression).OfType<tk2dItemsBinding>().FirstOrDefault();
        }

        private tk2dItemBinding ItemOf<ItemType>(LambdaExpression expression, ItemType item)
        {
            return Items(expression).Find(item);
        }

        public void SetText<T>(Expression<Func<T>> propertyExpression, string value)
        {
            foreach (var binding in FindAll(propertyExpression))
                binding.SetText(value);
        }

        public void SetFloat<T>(Expression<Func<T>> propertyExpression, float value)
        {
            foreach (var binding in FindAll(propertyExpression))
                binding.SetFloat(value);
        }

        public void SetColor<T>(Expression<Func<T>> propertyExpression, Color value)
        {
            foreach (var binding in FindAll(propertyExpression))
                binding.SetColor(value);
        }

        public void SetSprite<T>(Expression<Func<T>> propertyExpression, string value)
        {
            foreach (var binding in FindAll(propertyExpression))
                binding.SetSprite(value);
        }

        public void Open<T>(Expression<Func<T>> propertyExpression)
        {
            SetVisible(propertyExpression, true);
        }

        public void Close<T>(Expression<Func<T>> propertyExpression)
        {
            SetVisible(propertyExpression, false);
        }

        public void SetVisible<T>(Expression<Func<T>> propertyExpression, bool isVisible)
        {
            foreach (var binding in FindAll(propertyExpression))
                binding.SetVisible(isVisible);
        }

        public void SetOnClick<T>(Expression<Func<T>> propertyExpression, Action action)
        {
            foreach (var binding in FindAll(propertyExpression))
                binding.SetOnClick(action);
        }

        public void SetOnClickOnce<T>(Expression<Func<T>> propertyExpression, Action action)
        {
            foreach (var binding in FindAll(propertyExpression))
                binding.SetOnClick(action, true);
        }

        public tk2dItemBinding AddItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
        {
            var items = Items(itemsPathExpression);
            return items.InsertItem(items.ItemBindings.Count, item);
        }

        public void AddItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, int total, ItemType item)
        {
            var items = Items(itemsPathExpression);
            items.InsertItem(items.ItemBindings.Count, item, null, total);
        }

        public tk2dItemBinding InsertItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, int index, ItemType item, int total = 0, Action<AllBindings> handler = null)
        {
            return Items(itemsPathExpression).InsertItem(index, item, handler, total);
        }

        public void RemoveItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
        {
            var items = Items(itemsPathExpression);
            items.RemoveItem(items.Find(item));
        }

        /// <summary>
        /// Every list spawning prefabItem spawns and despawns through these from now on.
        /// </summary>
        public void SetItemsSpawner(GameObject prefabItem, Func<GameObject> spawner, Action<Transform> despawner)
        {
            foreach (var items in UnityEngine.Object.FindObjectsOfType<tk2dItemsBinding>().Where(b => b.ItemPrefab == prefabItem))
            {
                items.Spawner = spawner;
                items.Despawner = despawner;
            }
        }

        public void RestoreItemPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
        {
            var items = Items(itemsPathExpression);
            items.RestorePosition(items.Find(item));
        }

        public Vector3 GetItemLocalPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
        {
            return ItemOf(itemsPathExpression, item).GameObject.transform.localPosition;
        }

        public Vector3 GetItemGlobalPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
        {
            return ItemOf(itemsPathExpression, item).GameObject.transform.position;
        }

        public Vector3 GetNewItemGlobalPosition<T>(Expression<Func<T>> itemsPathExpression)
        {
            var items = Items(itemsPathExpression);
            return items.transform.TransformPoint(items.GetLocalPosition(items.ItemBindings.Count, 0));
        }

        public Vector3 GetVirtualItemGlobalPosition<T>(Expression<Func<T>> itemsPathExpression, int index, int total)
        {
            var items = Items(itemsPathExpression);
            return items.transform.TransformPoint(items.GetLocalPosition(index, total));
        }

        public int IndexOfItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
        {
            var items = Items(itemsPathExpression);
            return items.ItemBindings.IndexOf(items.Find(item));
        }

        public void Clear<T>(Expression<Func<T>> itemsPathExpression)
        {
            foreach (var items in FindAll(itemsPathExpression).OfType<tk2dItemsBinding>())
                items.Clear();
        }

        public GameObject GameObject<T>(Expression<Func<T>> propertyExpression)
        {
            var binding = Find(propertyExpression);
            return binding != null ? binding.gameObject : null;
        }

        public tk2dBinding GetBinding<T>(Expression<Func<T>> propertyExpression)
        {
            return Find(propertyExpression);
        }

        public Transform Transform<T>(Expression<Func<T>> propertyExpression)
        {
            var binding = Find(propertyExpression);
            return binding != null ? binding.transform : null;
        }

        public Transform GetBindingObjectOfItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item, string inItemPath)
        {
            var binding = ItemOf(itemsPathExpression, item).Bindings.Get(inItemPath);
            return binding != null ? binding.transform : null;
        }

        public GameObject GetItemObject<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item)
        {
            return ItemOf(propertyExpression, item).GameObject.gameObject;
        }

        public Transform GetItemTransform<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item)
        {
            return ItemOf(propertyExpression, item).GameObject.transform;
        }

        public GameObject GetItemObjectByIndex<T>(Expression<Func<T>> propertyExpression, int index)
        {
            return Items(propertyExpression).ItemBindings[index].GameObject.gameObject;
        }

        public object GetItemByIndex<T>(Expression<Func<T>> propertyExpression, int index)
        {
            return Items(propertyExpression).ItemBindings[index].Item;
        }

        public Transform GetItemTransformByIndex<T>(Expression<Func<T>> propertyExpression, int index)
        {
            return Items(propertyExpression).ItemBindings[index].GameObject.transform;
        }

        public int GetItemsCount<T>(Expression<Func<T>> propertyExpression)
        {
            return Items(propertyExpression).ItemBindings.Count;
        }

        public void UpdateItem<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item)
        {
            ItemOf(propertyExpression, item).SetItem(item);
        }

        public object FindItem<T>(Expression<Func<T>> propertyExpression, Func<object, bool> func)
        {
            return Items(propertyExpression).ItemBindings.Select(b => b.Item).FirstOrDefault(func);
        }

        public ReturnType Value<ReturnType>(Expression<Func<object>> propertyExpression)
        {
            var binding = Find(propertyExpression);
            return binding != null && binding.Value is ReturnType ? (ReturnType)binding.Value : default(ReturnType);
        }

        public bool HasBinding(Expression<Func<object>> propertyExpression)
        {
            return Find(propertyExpression) != null;
        }
    }
}
