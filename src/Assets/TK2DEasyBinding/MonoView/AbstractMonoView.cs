using System.Linq;
using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.MonoView
{
    /// <summary>
    /// Per-type singleton of a scene behaviour. The first access looks it up in the scene (an
    /// active object first, else an inactive one, such as a closed view), then instantiates the
    /// Resources prefab named like the class as "[Name]*mono".
    /// </summary>
    public abstract class AbstractMonoView<T> : MonoAchetype where T : MonoBehaviour
    {
        /// <summary>
        /// One field per closed type, shared by every base class of T that reaches it.
        /// </summary>
        protected static T instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so a reloaded scene finds its own.
                if (instance == null)
                {
                    var found = FindObjectsOfType<T>(true);
                    instance = found.FirstOrDefault(o => o.gameObject.activeInHierarchy) ?? found.FirstOrDefault();
                    if (instance == null)
                        instance = typeof(ILazySingleton).IsAssignableFrom(typeof(T))
                            ? new GameObject(typeof(T).Name).AddComponent<T>()
                            : LoadFromResources();
                    var lazy = instance as ILazySingleton;
                    if (lazy != null)
                        lazy.SetupOnce();
                }
                return instance;
            }
        }

        private static T LoadFromResources()
        {
            var prefab = Resources.Load(typeof(T).Name) as GameObject;
            if (prefab == null)
                return null;
            var view = Instantiate(prefab);
            view.name = "[" + typeof(T).Name + "]*mono";
            return view.GetComponent<T>();
        }
    }
}
