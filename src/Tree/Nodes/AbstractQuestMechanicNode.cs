/*
 * Lazy per-type singleton for quest nodes of type T. Instance returns the cached object, otherwise
 * finds one of type T in the loaded objects. Failing that, it instantiates a Resources prefab
 * named after T and takes its T component. Each closed T has its own static _instance.
 */
using System;
using Tree.Nodes.Quests;
using UnityEngine;

namespace Tree.Nodes
{
    
    public abstract class AbstractQuestMechanicNode<T> : AbstractQuestNode
        where T : AbstractQuestNode
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    String viewName = typeof(T).Name;

                    // A found instance is cached, so the search runs only until one exists.
                    _instance = FindObjectOfType(typeof(T)) as T;

                    if (_instance == null)
                    {
                        String scriptName = "[" + viewName + "]*mono";
                        UnityEngine.Object gameObject = null;
                        String whereShouldPrefabBeLoadedFrom = string.Empty;
                        if (gameObject == null)
                        {
                            // The prefab must sit in a Resources folder under exactly T's class
                            // name.
                            gameObject = Resources.Load(viewName);
                            whereShouldPrefabBeLoadedFrom = "default";
                        }

                        if (gameObject == null)
                        {
                            Debug.LogError("No such view in Resources directory: " + viewName);

                            // Failure caches nothing, so the next access tries again.
                            return (null);
                        }

                        GameObject instantiateGameObject = (GameObject) Instantiate(gameObject);
                        // The spawned object is renamed with T's name in brackets.
                        instantiateGameObject.name = scriptName;

                        _instance = instantiateGameObject.GetComponent<T>();

                        if (_instance == null)
                        {
                            Debug.LogError("No ViewHandler component attached to the view: " + viewName);

                            return (null);
                        }
                    }
                }

                return _instance;
            }
        }
    }
}
