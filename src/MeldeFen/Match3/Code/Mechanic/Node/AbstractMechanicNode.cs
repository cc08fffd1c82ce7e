/*
 * Gives each mechanic node type a single, lazily resolved instance. The Instance getter first
 * looks for a live object of type T in the scene. Failing that, it loads a prefab named after T
 * from Resources: first the control's nodes folder, then "Mechanics/", then the Resources root. It
 * instantiates the prefab under "M3/MECHANICS" and takes its T component. OnMechanicLoaded is a
 * hook that subclasses override; it runs each time the getter resolves a fresh instance, whether
 * found in the scene or newly created.
 */
using System;
using UnityEngine;
using MeldeFen.Match3.Code.Mechanic;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public abstract class AbstractMechanicNode<T>: AbstractMechanicBehaviour where T : AbstractMechanicBehaviour
    {
        protected AbstractMechanicNode() : base()
        {
        }

        protected virtual void OnMechanicLoaded()
        {
            
        }

        /// <summary>
        /// Static fields in a generic class are separate for each closed type, so every T keeps its
        /// own cached instance.
        /// </summary>
        private static T _instance = null;
        
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    string name = typeof(T).Name;

                    // A node already present in the scene is reused, and no prefab is loaded.
                    _instance = FindObjectOfType(typeof(T)) as T;
                    if (_instance == null)
                    {
                        string nodeName = "[" + name + "]*mono";

                        UnityEngine.Object node = null;

                        string loadFolder = string.Empty;
                        
                        // The custom nodes folder is tried only when a control is set. Otherwise
                        // loading goes straight to the default locations below.
                        if (Singleton<M3Core>.Instance.Control != null)
                        {
                            node = Resources.Load(Singleton<M3Core>.Instance.Control.NodesFolder + "/" + name);
                            loadFolder = Singleton<M3Core>.Instance.Control.NodesFolder;
                        }

                        if (node == null)
                        {
                            node = Resources.Load("Mechanics/" + name);
                            if (node == null)
                            {
                                node = Resources.Load(name);
                            }

                            loadFolder = "default";
                        }

                        if (node == null)
                        {
                            node = Resources.Load(name);
                            loadFolder = "default";
                        }

                        // When no prefab was found, _instance stays null, so the next access
                        // searches and loads again.
                        if (node == null)
                        {
                            Debug.LogError("No such view in Resources directory: " + name);
                            return null;
                        }

                        var mechanicNode = Instantiate(node) as GameObject;
                        // This needs a "M3/MECHANICS" object in the scene to parent the new node
                        // under.
                        mechanicNode.transform.parent = GameObject.Find("M3/MECHANICS").transform;
                        mechanicNode.name = nodeName;

                        // Only the prefab's root object is searched for the T component.
                        _instance = mechanicNode.GetComponent<T>();

                        if (_instance == null)
                        {
                            Debug.LogError("No ViewHandler component attached to the view: " + name);
                            return null;
                        }
                    }

                    // The cast goes through object because T is only known to be an
                    // AbstractMechanicBehaviour, not this generic node type.
                    if (_instance is AbstractMechanicNode<T>)
                    {
                        ((AbstractMechanicNode<T>) (object) _instance).OnMechanicLoaded();
                    }
                }
                return _instance;
            }
        }
    }
}
