/*
 * Gives each node type T one lazily resolved shared instance through Instance. On first access it
 * looks for a live T already in the loaded scenes. If there is none, it loads an asset named after
 * T's class: first from Resources, then from the tree2 to tree5 asset bundles held by
 * TreeController, in that order. It then instantiates the asset, renames the copy and takes its T
 * component. Any failure is logged and returns null with the cache still empty, so the next access
 * tries again.
 */
using System;
using UnityEngine;

namespace Tree.Nodes {
  public abstract class AbstractTreeNode<T> : MonoBehaviour where T : MonoBehaviour {
    public Transform Prefab;


    /// <summary>
    /// C# keeps a separate static per closed generic type, so each subclass T has its own cached
    /// slot.
    /// </summary>
    private static T _instance;

    public static T Instance
    {
      get
      {
        // Unity's overloaded == also reports a destroyed object as null, so a destroyed instance
        // is resolved again here.
        if (_instance == null)
        {
          String nodeName = typeof(T).Name;

          _instance = FindObjectOfType(typeof(T)) as T;


          if (_instance == null)
          {
            // Name given to the spawned copy, e.g. "[BankBadMechanicNode]*mono" when T is
            // BankBadMechanicNode.
            string viewName = "[" + nodeName + "]*mono";
            UnityEngine.Object viewObject = null;
            String message = String.Empty;

            if (viewObject == null)
            {
              viewObject = Resources
                  .Load(nodeName);

              if (viewObject != null)
                print("loaded from Resources: " + nodeName);

              message = "default";
            }

            // Bundles are reached only when Resources returned nothing, and each later bundle is
            // tried only while nothing has been found and that bundle field is set.
            if (viewObject == null)
            {
              string treeViewName = nodeName;

              if (TreeController.tree2Bundle != null)
                viewObject = TreeController.tree2Bundle.LoadAsset<GameObject>(treeViewName);

              if (viewObject == null && TreeController.tree3Bundle != null)
                viewObject = TreeController.tree3Bundle.LoadAsset<GameObject>(treeViewName);

              if (viewObject == null && TreeController.tree4Bundle != null)
                viewObject = TreeController.tree4Bundle.LoadAsset<GameObject>(treeViewName);

              if (viewObject == null && TreeController.tree5Bundle != null)
                viewObject = TreeController.tree5Bundle.LoadAsset<GameObject>(treeViewName);
            }

            if (viewObject == null)
            {
              Debug.LogError("No such view in Resources directory: " + nodeName);
              return null;
            }

            // The loaded asset is cloned, and the component on the clone, not on the asset,
            // becomes the cached instance.
            GameObject viewInstantiation = (GameObject)Instantiate(viewObject);

            viewInstantiation.name = viewName;
            _instance = viewInstantiation.GetComponent<T>();

            if (_instance == null)
            {
              Debug.LogError("No ViewHandler component attached to the view: " + nodeName);
              return null;
            }
          }
        }
        return _instance;
      }
    }
  }
}
