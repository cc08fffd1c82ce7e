/*
 * List binding that keeps one item binding per item, builds and removes item objects through
 * settable Spawner and Despawner delegates, and inserts items by index.
 */
using System;
using System.Collections.Generic;
using Assets.TK2DEasyBinding.Core;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
    public interface IItemsBinding
    {
        List<tk2dItemBinding> ItemBindings { get; }
        Func<GameObject> Spawner { get; set; }
        Action<Transform> Despawner { get; set; }
        tk2dItemBinding InsertItem(int index, object item, Action<AllBindings> handler, int total);
    }
}
