using UnityEngine;

namespace Fx
{
    /// <summary>
    /// A scene object that holds shared things set in the inspector, reached through Instance.
    /// Without one in the scene, an empty one is made.
    /// </summary>
    public abstract class AbstractHolder<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(T)) as T;
                }
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}
