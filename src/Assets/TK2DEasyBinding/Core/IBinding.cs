/*
 * Contract for binding view objects to properties named by lambda expressions. Single bindings get
 * text, float, color, sprite, visibility, open or closed state and click handlers. List bindings
 * add, insert, remove, find, count and position item objects, which are created and recycled by
 * the delegates given to SetItemsSpawner. Lookups return the GameObject, Transform or tk2dBinding
 * behind an expression.
 */
using System;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Core
{
    public interface IBinding
    {
        /// <summary>
        /// Each member receives its lambda as an expression tree, so an implementation can read the
        /// property path from it; T only types the lambda.
        /// </summary>
        void SetText<T>(Expression<Func<T>> propertyExpression, string value);
        void SetFloat<T>(Expression<Func<T>> propertyExpression, float value);
        void SetColor<T>(Expression<Func<T>> propertyExpression, Color value);
        void SetSprite<T>(Expression<Func<T>> propertyExpression, string value);
        void Open<T>(Expression<Func<T>> propertyExpression);
        void Close<T>(Expression<Func<T>> propertyExpression);
        void SetVisible<T>(Expression<Func<T>> propertyExpression, bool isVisible);
        void SetOnClick<T>(Expression<Func<T>> propertyExpression, Action action);

        /// <summary>
        /// Two AddItem overloads: this one returns the new item binding, the next takes a total
        /// count and returns nothing.
        /// </summary>
        tk2dItemBinding AddItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
        void AddItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, int total, ItemType item);
        void RemoveItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
        /// <summary>
        /// Supplies the item prefab together with the create and recycle delegates; their types
        /// match IItemsBinding's Spawner and Despawner.
        /// </summary>
        void SetItemsSpawner(GameObject prefabItem, Func<GameObject> spawner, Action<Transform> despawner);
        /// <summary>
        /// total defaults to 0 and handler to null, so a call needs only the path, index and item.
        /// </summary>
        tk2dItemBinding InsertItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, int index, ItemType item, int total = 0, Action<AllBindings> handler = null);
        void RestoreItemPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
        Vector3 GetItemLocalPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
        Vector3 GetItemGlobalPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
        Vector3 GetNewItemGlobalPosition<T>(Expression<Func<T>> itemsPathExpression);
        /// <summary>
        /// Unlike the other position getters, this takes an index and a total count instead of an
        /// item.
        /// </summary>
        Vector3 GetVirtualItemGlobalPosition<T>(Expression<Func<T>> itemsPathExpression, int index, int total);
        int IndexOfItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
        void Clear<T>(Expression<Func<T>> itemsPathExpression);
        GameObject GameObject<T>(Expression<Func<T>> propertyExpression);
        tk2dBinding GetBinding<T>(Expression<Func<T>> propertyExpression);
        Transform Transform<T>(Expression<Func<T>> propertyExpression);

        /// <summary>
        /// inItemPath names an object inside the item's view by string, not by expression like the
        /// other paths.
        /// </summary>
        Transform GetBindingObjectOfItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item, string inItemPath);

        GameObject GetItemObject<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item);
        Transform GetItemTransform<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item);

        GameObject GetItemObjectByIndex<T>(Expression<Func<T>> propertyExpression, int index);
        object GetItemByIndex<T>(Expression<Func<T>> propertyExpression, int index);
        Transform GetItemTransformByIndex<T>(Expression<Func<T>> propertyExpression, int index);
        int GetItemsCount<T>(Expression<Func<T>> propertyExpression);
        void UpdateItem<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item);
        object FindItem<T>(Expression<Func<T>> propertyExpression, Func<object, bool> func);

        /// <summary>
        /// Value and HasBinding take Expression&lt;Func&lt;object&gt;&gt; and so are not generic
        /// over the property type; Value returns the caller's ReturnType.
        /// </summary>
        ReturnType Value<ReturnType>(Expression<Func<object>> propertyExpression);
        bool HasBinding(Expression<Func<object>> propertyExpression);
        void SetOnClickOnce<T>(Expression<Func<T>> propertyExpression, Action action);
    }
}
