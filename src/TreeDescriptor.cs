/*
 * Describes a tree's floors: ordered keys, per-key factories for the Good and Bad layers, the
 * sequence that picks the active floor, and an apparel order chosen by the tree view's Blackies
 * count.
 */
using System;
using System.Collections.Generic;
using Gamelogic.Extensions;
using Tree;
using UnityEngine;

public class TreeDescriptor
{
    public Dictionary<string, FloorDescriptor> __FLOORS;
    public string[] FLOORS;
    public int[] FLOORS_SEQ;

    public int[] ApparelSeq;

    public int GetNewApparelIndex()
    {
        var blackiesCount = Singleton<TreeView>.Instance.Blackies.Count;
        var blackiesIndex = Mathf.Clamp(blackiesCount - 1, 0,
            Singleton<TreeView>.Instance.Apparels.Length - 1);
        return ApparelSeq == null ? blackiesIndex : ApparelSeq[blackiesIndex];
    }

    /// <summary>
    /// Returns the key before roomKey in FLOORS; the first or an unknown key gives null.
    /// </summary>
    public string GetUpper(string roomKey)
    {
        var index = Array.IndexOf(FLOORS, roomKey);
        return index <= 0
            ? null
            : FLOORS[index - 1];
    }
}

public class FloorDescriptor
{
    internal string achievmentId;
    ///<summary>
    ///Инстанциатор для Good-версии
    ///</summary>
    internal Func<Transform> getGoodInstance;
    ///<summary>
    ///Инстанциатор для Bad-версии
    ///</summary>
    internal Func<Transform> getBadInstance;
}
