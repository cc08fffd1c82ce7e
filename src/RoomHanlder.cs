/*
 * Builds and tracks one room of the current tree. Init reads the saved floor state and loads the
 * Bad layer while the room is unfinished. It loads the Good layer once the room is active or
 * complete, pairs the two layers' sprites into numbered EntityDecriptor records in Entities, and
 * applies saved fixes. Fix hands one entity to the tree view's fix screen. The completion methods
 * count fixed entities against the floor size from the index. The room's GameObject name serves as
 * its floor key throughout.
 */
using Assets.Scripts.Domain;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using State;
using Tree;
using Tree.Code.Tasks;
using Tree.Nodes;
using Tree.Tasks;
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Pairs the broken and repaired sprites of one numbered entity; the second sprites stay null when
/// the layer has no matching "_2" sprite.
/// </summary>
public class EntityDecriptor
{
    public Vector3 GoodPos;
    public Vector3 BadPos;
    public tk2dSprite Good;
    public tk2dSprite Bad;

    public tk2dSprite Good2;
    public tk2dSprite Bad2;

    /// <summary>
    /// Null sprites are skipped, so an entity lacking a second sprite or a whole layer can still be
    /// toggled.
    /// </summary>
    public void EnableBadSprites(bool isEnable)
    {
        if (Bad != null) Bad.gameObject.SetActive(isEnable);
        if (Bad2 != null) Bad2.gameObject.SetActive(isEnable);
    }
    public void EnableGoodSprites(bool isEnable)
    {
        if (Good != null) Good.gameObject.SetActive(isEnable);
        if (Good2 != null) Good2.gameObject.SetActive(isEnable);
    }
}
public class RoomHanlder : MonoBehaviour
{
    /// <summary>
    /// Keyed by entity number as a string ("1", "2", …), the same form the save keeps in Fixed.
    /// </summary>
    private Dictionary<string, EntityDecriptor> _entities = new Dictionary<string, EntityDecriptor>();

    public Dictionary<string, EntityDecriptor> Entities
    {
        get { return _entities; }
    }
    private Transform GoodRoot;
    private Transform BadRoot;

    /// <summary>
    /// Sprite lookup by sprite name per layer; null means that layer was never loaded, which is
    /// what Init tests before instantiating.
    /// </summary>
    private Dictionary<string, tk2dSprite> _goodDict;
    private Dictionary<string, tk2dSprite> _badDict;


    private GameObject _shadow;


    public Transform GetGoodRoot()
    {
        return GoodRoot;
    }

    public static TreeDescriptor CurrentTree
    {
        get
        {
            return Tree.TreeDescriptors.Trees[
                AbstractLazySingleton<StateHolder>.Instance.Save.CurrentTree];
        }
    }
    public void Init()
    {
        string floorKey = name;
        var fullState = AbstractLazySingleton<StateHolder>.Instance.Save.GetCurrentTreeState();
        JsonFloorState state;
        fullState.FloorStates.TryGetValue(name, out state);

        var activeIndex = GetActiveIndex();
        var isActive = CurrentTree.FLOORS[activeIndex].Equals(floorKey);
        if (isActive)
        {
            print("ACTIVE: " + floorKey);
        }

        var size = AbstractLazySingleton<StateHolder>.Instance.Index.GetFloorSizeByKey(floorKey);
        // Good shows for the active room or a fully fixed one; Bad loads while any entity is
        // unfixed or no state exists. An active unfinished room, e.g. size 6 with 4 fixed, needs
        // both.
        var isGoodLayerNeeded = isActive || state != null && !(state.Fixed.Count < size);
        var isBadLayerNeeded = state == null || state.Fixed.Count < size;


        // The null checks stop a repeated Init from instantiating a layer twice.
        if (isBadLayerNeeded && _badDict == null)
        {
            var instance = CurrentTree.__FLOORS[floorKey].getBadInstance();
            BadRoot = Instantiate(instance, transform).Find("Objects");
            BadRoot.parent.SetLocalXYZ(0, 0, -0.15f);
            // ToDictionary throws if two sprites share a name, so sprite names must be unique
            // within a layer.
            _badDict = BadRoot.GetComponentsInChildren<tk2dSprite>()
                .ToDictionary(sprite => sprite.CurrentSprite.name);
        }
        if (isGoodLayerNeeded && _goodDict == null)
        {
            var instance = CurrentTree.__FLOORS[floorKey].getGoodInstance();
            GoodRoot = Instantiate(instance, transform).Find("Objects");
            GoodRoot.parent.SetLocalXYZ(0, 0, -0.1f);
            _goodDict = GoodRoot.GetComponentsInChildren<tk2dSprite>()
                .ToDictionary(sprite => sprite.CurrentSprite.name);

        }
        var parentFloorEntity = transform.parent.parent.parent.GetComponent<FloorController>().Shadow;
        if ((_shadow == null))
        {
            _shadow = Instantiate(parentFloorEntity, transform);
        }
        _shadow.SetActive(!isGoodLayerNeeded);
        var isBad = _badDict != null;
        // Entity numbering comes from the Bad layer whenever it is loaded, otherwise from the Good
        // one.
        var parsedDict = _badDict ?? _goodDict;
        var postfix = isBad ? "_Bad" : "_Good";
        // Counts up from 1 and stops at the first missing number: with sprites 1_Bad, 2_Bad and
        // 4_Bad only entities 1 and 2 are built.
        for (var counter = 1; parsedDict.ContainsKey(counter + postfix); ++counter)
        {
            var trueKey = counter.ToString();
            
            var descriptor = new EntityDecriptor();
            if (isBadLayerNeeded)
            {
                var badKey = counter + "_Bad";
                var badKey2 = badKey + "_2";
                descriptor.Bad = _badDict[badKey];
                descriptor.Bad2 = !_badDict.ContainsKey(badKey2) ? null : _badDict[badKey2];
            }
            if (isGoodLayerNeeded)
            {
                var goodKey = counter + "_Good";
                var goodKey2 = goodKey + "_2";
                // The warning is written before the indexer, which then throws
                // KeyNotFoundException for the same key.
                if (!_goodDict.ContainsKey(goodKey)) Debug.LogWarning("No good version! " + goodKey + " ::" + floorKey);
                descriptor.Good = _goodDict[goodKey];
                descriptor.Good2 = !_goodDict.ContainsKey(goodKey2) ? null : _goodDict[goodKey2];
            }
            Entities[trueKey] = descriptor;
            // Repaired sprites start hidden while the Bad layer is used; the saved fixes below
            // reveal them per entity.
            if (isBadLayerNeeded) Entities[trueKey].EnableGoodSprites(false);
        }
        if (state != null)
        {
            foreach (var fixedObjectKey in state.Fixed)
            {
                // Every saved key must exist in Entities, or the indexer throws.
                Entities[fixedObjectKey].EnableBadSprites(false);
                Entities[fixedObjectKey].EnableGoodSprites(true);
            }
        }

        InitQuests();
    }

    public void InitQuests()
    {
        var floorKey = name;
        foreach (var questKey in Quests.KnownQuests)
        {
            var questDef = Quests.GetByName(questKey);
            if (questDef == null || !questDef.IsStarted) continue;
            var stepDef = questDef.PrevStep;
            if (stepDef.ObjectsToAttach != null)
            {
                string[] attachList;
                stepDef.ObjectsToAttach.TryGetValue(floorKey, out attachList);
                // A room without its Good layer gets them when Init loads that layer.
                if (attachList != null && GoodRoot != null)
                {
                    questDef.AttachQuestObjects(GoodRoot, attachList);
                }
            }
        }
    }


    public static string ActiveFloor
    {
        get
        {
            return CurrentTree.FLOORS[GetActiveIndex()];
        }
    }

    /// <summary>
    /// Walks FLOORS_SEQ from its last position to its first and returns the first floor that is not
    /// fully fixed. With FLOORS_SEQ {2, 1, 0} and only floor 0 complete, position 2 yields floor 0,
    /// which is complete. Position 1 yields floor 1, which is incomplete, so 1 is returned. If
    /// every floor is complete the result is FLOORS_SEQ[0].
    /// </summary>
    public static int GetActiveIndex()
    {
        var fullState = AbstractLazySingleton<StateHolder>.Instance.Save.GetCurrentTreeState();
        var result = 0;
        for (var index = CurrentTree.FLOORS.Length - 1; index >= 0; --index)
        {
            result = CurrentTree.FLOORS_SEQ[index];
            var key = CurrentTree.FLOORS[result];
            JsonFloorState state;
            fullState.FloorStates.TryGetValue(key, out state);
            var isAssembled = state != null && !(state.Fixed.Count < AbstractLazySingleton<StateHolder>.Instance.Index.GetFloorSizeByKey(key));
            if (!isAssembled)
            {
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// An unknown key only prints; a known entity opens the fix view zoomed on it and locks the
    /// tree view to it.
    /// </summary>
    public void Fix(string key)
    {
        EntityDecriptor descr;
        Entities.TryGetValue(key, out descr);
        print("try fix " + key);
        print(Entities.Count);
        foreach (var item in Entities)
        {
            print(item.Key + ": " + item.Value);
        }
        if (descr != null)
        {
            print("try fix " + descr);
            Singleton<TreeView>.Instance.FixView.SetUp(this, name, key);
            Singleton<TreeView>.Instance.FixView.FixPrepZoomIn(descr);
            TreeView.Lock(descr);
        }
    }

    public float GetCompletePercent()
    {
        var values = GetCompleteValues();
        // Divides as floats: 3 of 8 gives 0.375, and a size of 0 gives NaN.
        return (float)values[0] / values[1];
    }

    /// <summary>
    /// Returns [fixed, size], counting only keys "1" to size in Fixed; with size 4 and Fixed
    /// {"1","3","9"}, the misses "2" and "4" leave [2, 4].
    /// </summary>
    public int[] GetCompleteValues()
    {
        var fullState = AbstractLazySingleton<StateHolder>.Instance.Save.GetCurrentTreeState();
        Func<string, int> GetRoomSize = AbstractLazySingleton<StateHolder>.Instance.Index.GetFloorSizeByKey;
        JsonFloorState state;
        fullState.FloorStates.TryGetValue(name, out state);
        if (state == null)
        {
            return new[] { 0, GetRoomSize(name) };
        }
        var result = GetRoomSize(name);
        for (int i = 1; i < GetRoomSize(name) + 1; ++i)
        {
            if (!state.Fixed.Contains(i.ToString()))
                --result;
        }

        return new[] { result, GetRoomSize(name) };
    }

    /// <summary>
    /// Returns the lowest one or two unfixed numbers: size 5 with Fixed {"1","2","4"} gives [3, 5],
    /// and a complete room gives an empty list. A room with no saved state gives [1, 2] whatever
    /// its size.
    /// </summary>
    public List<int> GetNextThingIndex2()
    {
        var fullState = AbstractLazySingleton<StateHolder>.Instance.Save.GetCurrentTreeState();
        JsonFloorState state;
        fullState.FloorStates.TryGetValue(name, out state);
        var list = new List<int>();
        if (state == null)
        {
            return new[] { 1, 2 }.ToList();
        }
        for (int i = 1; i < AbstractLazySingleton<StateHolder>.Instance.Index.GetFloorSizeByKey(name) + 1; ++i)
        {
            if (!state.Fixed.Contains(i.ToString()))
            {
                list.Add(i);
                if (list.Count == 2)
                    return list;
            }
        }
        return list;
    }

    /// <summary>
    /// Needs an earlier Init that loaded the Bad layer. The dictionary is emptied, not set to null.
    /// The root is deactivated first because Destroy only takes effect after the current Update
    /// loop.
    /// </summary>
    public void UnloadBad()
    {
        _badDict.Clear();
        print("Going to destoy a part of " + gameObject.name);
        BadRoot.gameObject.SetActive(false);
        Destroy(BadRoot.gameObject);
    }
    public override string ToString()
    {
        return gameObject.name;
    }
}
