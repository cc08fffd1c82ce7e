// Stand-in for Gamelogic Extensions (Gamelogic.Extensions and .Algorithms): singletons, observed values, transform and collection helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gamelogic.Extensions
{
    public class GLMonoBehaviour : MonoBehaviour { }

    /// <summary>Instance is the scene's object of type T, looked up once and kept while it lives.</summary>
    public class Singleton<T> : GLMonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                // A destroyed object compares equal to null, so a destroyed instance is looked up again.
                if (instance == null) instance = FindObjectOfType<T>();
                return instance;
            }
        }
    }

    /// <summary>A value that raises OnValueChange whenever it is set to a different value.</summary>
    public class ObservedValue<T>
    {
        T value;
        public event Action OnValueChange;
        public ObservedValue(T initialValue) { value = initialValue; }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                OnValueChange?.Invoke();
            }
        }
    }

    public static class CollectionExtensions
    {
        public static bool IsEmpty<T>(this ICollection<T> collection) => collection.Count == 0;
    }

    public static class TransformExtensions
    {
        public static void SetLocalX(this Transform t, float x) { var p = t.localPosition; p.x = x; t.localPosition = p; }
        public static void SetLocalY(this Transform t, float y) { var p = t.localPosition; p.y = y; t.localPosition = p; }
        public static void SetLocalZ(this Transform t, float z) { var p = t.localPosition; p.z = z; t.localPosition = p; }
        public static void SetLocalXY(this Transform t, float x = 0, float y = 0) { var p = t.localPosition; p.x = x; p.y = y; t.localPosition = p; }
        public static void SetLocalXYZ(this Transform t, float x, float y, float z) { t.localPosition = new Vector3(x, y, z); }
        public static void SetZ(this Transform t, float z) { var p = t.position; p.z = z; t.position = p; }

        public static void SetScaleXY(this Transform t, float x, float y) { var s = t.localScale; s.x = x; s.y = y; t.localScale = s; }
        public static void SetScaleXYZ(this Transform t, float x, float y, float z) { t.localScale = new Vector3(x, y, z); }

        public static void SetRotationZ(this Transform t, float angle) { var e = t.eulerAngles; e.z = angle; t.eulerAngles = e; }
        public static void SetLocalRotationZ(this Transform t, float angle) { var e = t.localEulerAngles; e.z = angle; t.localEulerAngles = e; }

        public static void ResetLocal(this Transform t)
        {
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
        public static void ResetLocalPosition(this Transform t) { t.localPosition = Vector3.zero; }
        public static void ResetLocalRotation(this Transform t) { t.localRotation = Quaternion.identity; }
        public static void ResetRotation(this Transform t) { t.rotation = Quaternion.identity; }
        public static void ResetScale(this Transform t) { t.localScale = Vector3.one; }

        public static List<Transform> GetChildren(this Transform t)
        {
            var children = new List<Transform>();
            for (int i = 0; i < t.childCount; i++) children.Add(t.GetChild(i));
            return children;
        }

        /// <summary>Destroys every child's game object (at the end of the frame, as Object.Destroy does).</summary>
        public static void DestroyChildren(this Transform t)
        {
            foreach (var child in t.GetChildren()) UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}

namespace Gamelogic.Extensions.Algorithms
{
    public static class Combinatorial
    {
        /// <summary>The first count items (all of them when there are fewer).</summary>
        public static T[] Take<T>(IEnumerable<T> source, int count) => Enumerable.Take(source, count).ToArray();
    }

    public static class CollectionExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }

        /// <summary>Keeps only the items that match the predicate.</summary>
        public static void RemoveAllBut<T>(this List<T> list, Predicate<T> predicate) { list.RemoveAll(item => !predicate(item)); }

        public static T RandomItem<T>(this IEnumerable<T> source)
        {
            var list = source as IList<T> ?? source.ToList();
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>Shuffles the list in place (Fisher-Yates).</summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        /// <summary>The items moved one place to the right, the last coming first: {1, 2, 3} gives {3, 1, 2}.</summary>
        public static IEnumerable<T> RotateRight<T>(this IEnumerable<T> source)
        {
            var list = source.ToList();
            if (list.Count == 0) return list;
            return list.Skip(list.Count - 1).Concat(list.Take(list.Count - 1)).ToList();
        }
    }
}
