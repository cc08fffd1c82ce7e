// Builds a bound view from its binding-key class, as the contract atop src/Assets/TK2DEasyBinding/Core/EasyBinding.cs says.
using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.View.Attribute;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host.Scenes
{
    public static class ViewBuilder
    {
        // The view's root, named after the handler's [BindingValue] (else the key class), carries the handler T and the
        // binding "Keys.IsVisible". Each other key of the class (static field or enum value) gets a child named after it:
        // a list (tk2dItemsBinding) where `lists` gives its item prefab, else a click binding with a text and a sprite,
        // so any use works (the binding adds the tk2dUIItem when a click is bound: only bound keys are buttons).
        // The handler's empty inspector fields point at the key object `same` names for them, else at a new child.
        public static T View<T>(Type keys, bool active, Transform parent = null,
            (string field, string key)[] same = null, (string key, GameObject itemPrefab)[] lists = null) where T : MonoBehaviour
        {
            var root = new GameObject(typeof(T).GetCustomAttribute<BindingValueAttribute>()?.Value ?? keys.Name);
            root.transform.SetParent(parent, false);
            var handler = root.AddComponent<T>();
            root.AddComponent<tk2dBinding>().Path = keys.Name + ".IsVisible";
            foreach (var key in keys.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.Name != "IsVisible"))
                Key(root.transform, keys.Name + "." + key.Name, lists?.FirstOrDefault(l => l.key == key.Name).itemPrefab);
            Fill(handler, same);
            if (handler is Assets.Scripts.View.MessageViewHandler) // its price icon, beside the price, shows the icons its buttons name
            {
                var icon = root.transform.Find("PriceIconSprite");
                icon.SetParent(root.transform.Find("HasPriceText"), false);
                icon.GetComponent<tk2dSprite>().Collection = Icons();
            }
            root.SetActive(active);
            return handler;
        }

        // The icons that views set by name on their keys' sprites, one collection.
        static tk2dSpriteCollectionData Icons()
        {
            Driver.RegisterPrefab("Icons", go => go.AddComponent<tk2dSpriteCollectionData>().spriteDefinitions =
                new[] { "IconMagnifyingGlass", "LifeSmall" }.Select(n => new tk2dSpriteDefinition { name = n }).ToArray());
            return Driver.Prefab("Icons").GetComponent<tk2dSpriteCollectionData>();
        }

        public static GameObject Key(Transform parent, string path, GameObject itemPrefab = null)
        {
            var go = Child(parent, path.Substring(path.LastIndexOf('.') + 1));
            if (itemPrefab != null)
            {
                var items = go.AddComponent<tk2dItemsBinding>();
                items.Path = path;
                items.ItemPrefab = itemPrefab;
                return go;
            }
            go.AddComponent<tk2dOnClickBinding>().Path = path;
            go.AddComponent<tk2dTextMesh>();
            go.AddComponent<tk2dSprite>();
            return go;
        }

        public static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        // Sets the empty serialized fields of an object-reference type: a GameObject, Transform or component (not another
        // view or singleton) on a child, other assets (an AudioClip) as new ones named after the field.
        public static void Fill(MonoBehaviour handler, (string field, string key)[] same = null)
        {
            foreach (var f in handler.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var t = f.FieldType == typeof(tk2dBaseSprite) ? typeof(tk2dSprite) : f.FieldType;
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || !typeof(Object).IsAssignableFrom(t)
                    || f.GetValue(handler) as Object != null || typeof(MonoAchetype).IsAssignableFrom(t) || t.IsAbstract) continue;
                object value;
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    var key = same?.FirstOrDefault(s => s.field == f.Name).key;
                    var go = key != null ? handler.transform.Find(key).gameObject : Child(handler.transform, f.Name);
                    value = t == typeof(GameObject) ? go : go.GetComponent(t) ?? go.AddComponent(t);
                }
                else if (t.GetConstructor(Type.EmptyTypes) != null)
                    value = Activator.CreateInstance(t);
                else continue;
                if (value is Object o && !(value is Component) && !(value is GameObject)) o.name = f.Name;
                f.SetValue(handler, value);
            }
        }
    }
}
