// Stand-in for TrashMan (prime31's object pool, global namespace): recycle bins per prefab, filled by
// UnityEngine.Object.Instantiate and refilled by despawn, which deactivates the object under the TrashMan
// object. The TrashMan object is made on first use when the scene has none.
using System.Collections.Generic;
using UnityEngine;

public class TrashManRecycleBin
{
    public GameObject prefab;
    public int instancesToPreallocate = 1;
    internal readonly Stack<GameObject> Free = new Stack<GameObject>();
}

public class TrashMan : MonoBehaviour
{
    public static TrashMan instance;
    readonly Dictionary<GameObject, TrashManRecycleBin> _binOfPrefab = new Dictionary<GameObject, TrashManRecycleBin>();
    readonly Dictionary<GameObject, TrashManRecycleBin> _binOfInstance = new Dictionary<GameObject, TrashManRecycleBin>();

    void Awake()
    {
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
    }

    static TrashMan Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("TrashMan").AddComponent<TrashMan>();
            return instance;
        }
    }

    GameObject Make(TrashManRecycleBin bin)
    {
        var go = Instantiate(bin.prefab, transform);
        _binOfInstance[go] = bin;
        return go;
    }

    public static void manageRecycleBin(TrashManRecycleBin recycleBin)
    {
        var tm = Instance;
        if (tm._binOfPrefab.ContainsKey(recycleBin.prefab)) return;
        tm._binOfPrefab[recycleBin.prefab] = recycleBin;
        for (int i = 0; i < recycleBin.instancesToPreallocate; i++)
        {
            var go = tm.Make(recycleBin);
            go.SetActive(false);
            recycleBin.Free.Push(go);
        }
    }

    public static void removeRecycleBin(TrashManRecycleBin recycleBin, bool shouldDestroyAllManagedObjects)
    {
        var tm = Instance;
        if (!tm._binOfPrefab.Remove(recycleBin.prefab)) return;
        var owned = new List<GameObject>();
        foreach (var kv in tm._binOfInstance) if (kv.Value == recycleBin) owned.Add(kv.Key);
        foreach (var go in owned)
        {
            tm._binOfInstance.Remove(go);
            if (shouldDestroyAllManagedObjects && go != null) Destroy(go);
        }
        recycleBin.Free.Clear();
    }

    public static GameObject spawn(GameObject go)
    {
        var tm = Instance;
        if (!tm._binOfPrefab.TryGetValue(go, out var bin))
            manageRecycleBin(bin = new TrashManRecycleBin { prefab = go, instancesToPreallocate = 0 });
        GameObject res = null;
        while (res == null && bin.Free.Count > 0) res = bin.Free.Pop();
        if (res == null) res = tm.Make(bin);
        res.SetActive(true);
        return res;
    }

    /// <summary>Puts a spawned object back in its bin; an object TrashMan did not spawn is destroyed.</summary>
    public static void despawn(GameObject go)
    {
        if (go == null) return;
        var tm = Instance;
        if (!tm._binOfInstance.TryGetValue(go, out var bin)) { Destroy(go); return; }
        if (!go.activeSelf && bin.Free.Contains(go)) return;
        go.SetActive(false);
        go.transform.parent = tm.transform;
        bin.Free.Push(go);
    }
}
