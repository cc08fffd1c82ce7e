using System;
using System.Collections;
using System.Linq;
using MeldeFen.TK2DEasyBinding.MonoView;
using State;
using Tree;
using Tree.DLC;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Builds the floors of the current tree from Tree.TreeDescriptors inside the scroll area's content,
/// top floor first, one FloorHeight apart. Only MaxVisibleItems floor items exist: while the tree
/// scrolls, each one moves to the floor in view that it holds a room for.
/// </summary>
public class TreeController : MonoBehaviour
{
    /// <summary>
    /// Set when the player switched trees himself, so the tasks view won't move him on again.
    /// </summary>
    public static bool FROM_OTHER_TREE;

    /// <summary>
    /// The bundles of trees 2 to 5 (CurrentTree 1 to 4), kept over scene loads. Room nodes missing
    /// from Resources are looked up in them (AbstractTreeNode).
    /// </summary>
    public static AssetBundle tree2Bundle;
    public static AssetBundle tree3Bundle;
    public static AssetBundle tree4Bundle;
    public static AssetBundle tree5Bundle;

    public tk2dUIPageScrollableArea scrollableArea;
    public FloorController FloorPrefab;
    public float FloorHeight = 600;
    public int MaxVisibleItems = 5;

    public event Action InitializedEvent;

    private FloorController[] _items;
    private int _floorsCount;

    /// <summary>
    /// The first tree plus every tree whose previous one is fully repaired; switching trees cycles
    /// through these.
    /// </summary>
    public static int TreesReadyCount
    {
        get
        {
            int count = 1;
            while (count < TreeDescriptors.Trees.Length && IsTreeFixed(count - 1))
                count++;
            return count;
        }
    }

    public static bool IsReadyToStartTree2() { return IsTreeFixed(0); }
    public static bool IsReadyToStartTree3() { return IsTreeFixed(1); }
    public static bool IsReadyToStartTree4() { return IsTreeFixed(2); }
    public static bool IsReadyToStartTree5() { return IsTreeFixed(3); }

    private static bool IsTreeFixed(int tree)
    {
        var save = AbstractLazySingleton<StateHolder>.Instance.Save;
        // A tree never entered has no state, and GetTreeState would add an empty one.
        if (tree > 0 && (save.TreeStates == null || !save.TreeStates.ContainsKey(tree.ToString())))
            return false;
        var openFloors = save.GetTreeState(tree).GetOpenFloorKeys();
        return TreeDescriptors.Trees[tree].FLOORS.All(openFloors.Contains);
    }

    /// <summary>
    /// A tree after the first needs its bundle from the cache; when it was never downloaded the
    /// player is offered the download and the tree stays unbuilt.
    /// </summary>
    IEnumerator Start()
    {
        var holder = AbstractLazySingleton<StateHolder>.Instance;
        int tree = holder.Save.CurrentTree;
        if (tree > 0 && GetBundle(tree) == null && !holder.DevSettings.loadAssetBundlesFromResources)
        {
            string dlcName = "tree" + (tree + 1);
            if (!DLCBehaviour.IsVersionCached(dlcName))
            {
                TreeView.ShowNewDataMessage(dlcName);
                yield break;
            }
            yield return TreeView.GetCachedAssetBundle(dlcName,
                www => SetBundle(tree, DownloadHandlerAssetBundle.GetContent(www)));
        }

        Build();
        if (InitializedEvent != null) InitializedEvent();
    }

    private static AssetBundle GetBundle(int tree)
    {
        return new[] { null, tree2Bundle, tree3Bundle, tree4Bundle, tree5Bundle }[tree];
    }

    private static void SetBundle(int tree, AssetBundle bundle)
    {
        if (tree == 1) tree2Bundle = bundle;
        else if (tree == 2) tree3Bundle = bundle;
        else if (tree == 3) tree4Bundle = bundle;
        else tree5Bundle = bundle;
    }

    private void Build()
    {
        string[] floors = RoomHanlder.CurrentTree.FLOORS;
        _floorsCount = floors.Length;
        _items = new FloorController[Mathf.Min(MaxVisibleItems, _floorsCount)];
        for (int item = 0; item < _items.Length; item++)
        {
            var floorItem = Instantiate(FloorPrefab, scrollableArea.contentContainer.transform);
            var hole = floorItem.transform.Find("Trunk/Hole");
            // The rooms this item shows, as FloorController.Init picks them: every
            // _items.Length-th floor counted from the bottom.
            for (int i = item; i < _floorsCount; i += _items.Length)
            {
                var room = new GameObject(floors[_floorsCount - (i + 1)]).AddComponent<RoomHanlder>();
                room.transform.SetParent(hole, false);
            }
            floorItem.Init(item, _items.Length);
            _items[item] = floorItem;
        }

        scrollableArea.ContentLength = _floorsCount * FloorHeight;
        scrollableArea.OnScroll += area => Layout();
        Layout();
    }

    /// <summary>
    /// Puts the items on the floors from the one at the top of the view down. Consecutive floors
    /// belong to different items, so each item gets exactly one.
    /// </summary>
    private void Layout()
    {
        float scrolled = scrollableArea.Value * Mathf.Max(0, scrollableArea.ContentLength - scrollableArea.VisibleAreaLength);
        int top = Mathf.Clamp((int)(scrolled / FloorHeight), 0, _floorsCount - _items.Length);
        for (int index = top; index < top + _items.Length; index++)
        {
            var floorItem = _items[(_floorsCount - (index + 1)) % _items.Length];
            floorItem.transform.localPosition = new Vector3(0, -(index + 0.5f) * FloorHeight, 0);
            floorItem.Customize(index, _floorsCount);
        }
    }

    /// <summary>
    /// The scroll Value that centres floor #index (0 is the top floor) in the view. It may lie
    /// outside 0..1 for floors near the ends; callers clamp it.
    /// </summary>
    public float GetOffset(int index)
    {
        float range = scrollableArea.ContentLength - scrollableArea.VisibleAreaLength;
        if (range <= 0) return 0;
        return ((index + 0.5f) * FloorHeight - scrollableArea.VisibleAreaLength / 2) / range;
    }
}
