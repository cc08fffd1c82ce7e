// Stand-in for Unity's player loop: object registry, messages by reflection, coroutines, invokes, Instantiate, Destroy, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Networking;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double waitUntil;
        internal bool done;
        internal Coroutine() { }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        bool done;
        Action<AsyncOperation> callbacks;
        internal bool isDone => done;
        public event Action<AsyncOperation> completed
        {
            add { if (done) value(this); else callbacks += value; }
            remove { callbacks -= value; }
        }
        internal void Complete()
        {
            done = true;
            var c = callbacks;
            callbacks = null;
            try { c?.Invoke(this); } catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    internal static class Engine
    {
        internal sealed class InvokeEntry { public MonoBehaviour owner; public string name; public double due; }

        internal static readonly List<GameObject> all = new List<GameObject>();   // live objects (not assets), creation order
        internal static readonly List<GameObject> roots = new List<GameObject>(); // parentless live objects, hierarchy order
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<UnityWebRequestAsyncOperation> webOps = new List<UnityWebRequestAsyncOperation>();
        internal static readonly List<(int frame, Action run)> nextFrame = new List<(int, Action)>();  // plug-ins' callbacks
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static int assetMode, deferring, frameCount;
        internal static bool inFrame, inFixed;
        internal static double time, unscaledTime, fixedTime;
        internal static string activeScene = "", pendingScene;
        internal static AsyncOperation pendingSceneOp;
        /// <summary>
        /// Each frame advances the clock by exactly this step: Frame adds it to unscaledTime, and
        /// multiplied by Time.timeScale to time, where Unity's frames take real, varying time. At
        /// timeScale 1, a WaitForSeconds(0.5f) yielded during one frame's Update becomes due in the
        /// coroutine step 30 frames later.
        /// </summary>
        internal const float FrameDt = 1f / 60f;

        internal static void Register(GameObject g)
        {
            if (g.asset) return;
            all.Add(g);
            roots.Add(g);
        }

        internal static IEnumerable<GameObject> HierarchyOrder()
        {
            var stack = new Stack<Transform>();
            foreach (var r in roots.ToArray().Reverse()) stack.Push(r.transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t.destroyed) continue;
                yield return t.go;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        static List<GameObject> Subtree(GameObject g, bool activeOnly)
        {
            var list = new List<GameObject>();
            void Walk(GameObject x) { list.Add(x); foreach (var c in x.transform.children) if (!activeOnly || c.go.active) Walk(c.go); }
            Walk(g);
            return list;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
            return methods[key] = m;
        }

        internal static void Call(MonoBehaviour mb, string name, object arg = null, int argc = 0)
        {
            var m = FindMethod(mb.GetType(), name, argc);
            if (m != null) Run(mb, m, argc == 0 ? null : new[] { arg });
        }

        static void Run(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                // Any method called through here that returns an IEnumerator becomes a coroutine,
                // Awake and Update included. Unity runs only some messages, Start among them, as
                // coroutines, and does not accept Awake or Update as one.
                if (m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void SendMessage(GameObject g, string name, object value, SendMessageOptions options)
        {
            bool any = false;
            if (g.activeInHierarchy)
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    var m = value != null ? FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0)
                                          : FindMethod(mb.GetType(), name, 0) ?? FindMethod(mb.GetType(), name, 1);
                    if (m == null || mb.destroyed) continue;
                    any = true;
                    object[] args = null;
                    if (m.GetParameters().Length == 1)
                    {
                        var pt = m.GetParameters()[0].ParameterType;
                        args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                    }
                    Run(mb, m, args);
                }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // Awake (once) and OnEnable for a behaviour on an active live object.
        internal static void Wake(MonoBehaviour mb)
        {
            var g = mb.go;
            if (deferring > 0 || g == null || g.asset || mb.destroyed || !g.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.on && !mb.enableSent && !mb.destroyed && g.activeInHierarchy) { mb.enableSent = true; Call(mb, "OnEnable"); }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableSent) return;
            mb.enableSent = false;
            Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            if (g.asset) return;
            var stopped = new HashSet<MonoBehaviour>(ReferenceEqualityComparer.Instance);
            foreach (var x in Subtree(g, true))
                foreach (var mb in x.components.OfType<MonoBehaviour>().ToArray())
                    if (nowActive) Wake(mb);
                    else { Disable(mb); stopped.Add(mb); }
            if (stopped.Count > 0) StopCoroutines(c => stopped.Contains(c.owner));
        }

        internal static void Attach(GameObject g, Component c)
        {
            c.go = g;
            g.components.Add(c);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive = false)
        {
            foreach (var g in all.ToArray())
            {
                if (g.destroyed || !includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
        {
            if (e == null) { Debug.LogError("Coroutine routine is null"); return null; }
            if (mb.go == null || mb.destroyed || mb.go.asset || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb };
            co.stack.Push(e);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner.destroyed) { co.done = true; return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    foreach (var waiter in coroutines.ToArray()) if (!waiter.done && waiter.wait == co) Step(waiter);   // a yielded-on coroutine resumes its waiter at once
                    return;
                }
                var y = top.Current;
                if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                co.wait = y;
                co.waitFrame = frameCount;
                if (y is WaitForSeconds w) co.waitUntil = time + w.seconds;
                return;
            }
        }

        static bool Due(Coroutine co) => co.wait switch
        {
            WaitForSeconds _ => time + 1e-6 >= co.waitUntil,
            Coroutine c => c.done || c.owner.destroyed,
            AsyncOperation op => op.isDone,
            _ => frameCount > co.waitFrame
        };

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (var c in coroutines) if (which(c)) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (!invokes.Contains(e)) continue;
                if (e.owner.destroyed) { invokes.Remove(e); continue; }
                if (time + 1e-6 < e.due) continue;
                invokes.Remove(e);
                var m = FindMethod(e.owner.GetType(), e.name, 0);
                if (m != null) Run(e.owner, m, null);
                else Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
            }
        }

        // ---- frame ----
        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var g in all.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.on && mb.go.activeInHierarchy) yield return mb;
            }
        }

        static void Send(string msg)
        {
            foreach (var mb in Behaviours()) if (mb.started) Call(mb, msg);
        }

        internal static void Frame()
        {
            inFrame = true;
            try
            {
                frameCount++;
                unscaledTime += FrameDt;
                time += FrameDt * Time.timeScale;
                for (int pass = 0; pass < 8; pass++)
                {
                    bool any = false;
                    foreach (var mb in Behaviours())
                        if (mb.awoken && !mb.started) { mb.started = true; any = true; Call(mb, "Start"); }
                    if (!any) break;
                }
                while (fixedTime + Time.fixedDeltaTime <= time + 1e-6)
                {
                    fixedTime += Time.fixedDeltaTime;
                    inFixed = true;
                    try { Send("FixedUpdate"); } finally { inFixed = false; }
                }
                Physics2D.Step();
                Send("Update");
                foreach (var op in webOps.ToArray())
                    if (op.frame < frameCount) { webOps.Remove(op); op.Run(); }
                foreach (var c in nextFrame.ToArray())
                    if (c.frame < frameCount) { nextFrame.Remove(c); c.run(); }
                foreach (var co in coroutines.ToArray())
                    if (!co.done && Due(co)) Step(co);
                coroutines.RemoveAll(c => c.done);
                RunInvokes();
                Send("LateUpdate");
                for (int pass = 0; pass < 8 && pendingDestroy.Count > 0; pass++)
                {
                    var batch = pendingDestroy.ToArray();
                    pendingDestroy.Clear();
                    foreach (var o in batch) DestroyNow(o);
                }
                Compact();
                if (pendingScene != null)
                {
                    var (name, op) = (pendingScene, pendingSceneOp);
                    pendingScene = null;
                    pendingSceneOp = null;
                    LoadNow(name, op);
                }
                Input.EndFrame();
            }
            finally { inFrame = false; }
        }

        // A plug-in's callback, run in the next frame's update (after the behaviours' Update).
        internal static void NextFrame(Action run) => nextFrame.Add((frameCount, run));

        internal static void Compact() => all.RemoveAll(g => g.destroyed);

        // ---- scenes and prefabs ----
        internal static void LoadNow(string name, AsyncOperation op)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var g in roots.ToArray()) if (!g.ddol) DestroyNow(g);
            Compact();
            activeScene = name;
            int firstId = Object.LastId;
            deferring++;
            try { build(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { deferring--; }
            if (deferring == 0)
                foreach (var g in all.ToArray())
                    if (g.id > firstId && !g.destroyed && g.activeInHierarchy)
                        foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) Wake(mb);
            op?.Complete();
        }

        internal static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out var p) && !p.destroyed) return p;
            if (!prefabBuilders.TryGetValue(path, out var build)) return null;
            assetMode++;
            try
            {
                p = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                build(p);
            }
            finally { assetMode--; }
            return prefabs[path] = p;
        }

        // ---- Instantiate: clone the hierarchy, remap references inside it, then Awake/OnEnable ----
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool parented)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)New(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = CloneTree(srcGo, map);
            foreach (var kv in map.ToArray())
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map, 0);
            root.name = srcGo.name + "(Clone)";
            var st = srcGo.transform;
            if (!parented || parent == null || worldStays)
            {
                root.transform.localPosition = st.position;
                root.transform.localRotation = st.rotation;
            }
            if (parent != null) root.transform.SetParent(parent, worldStays);
            if (root.activeInHierarchy) ActiveChanged(root, true);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<object, object> map)
        {
            var g = new GameObject(s.name) { tag = s.tag, layer = s.layer };
            g.active = s.active;
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.localPosition = s.transform.localPosition;
            g.transform.localRotation = s.transform.localRotation;
            g.transform.localScale = s.transform.localScale;
            foreach (var c in s.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(g, n);
                if (c is Behaviour b) ((Behaviour)n).on = b.on;
                map[c] = n;
            }
            foreach (var ch in s.transform.children)
            {
                if (ch.destroyed) continue;
                var cg = CloneTree(ch.go, map);
                if (!cg.asset) { if (roots.Count > 0 && roots[roots.Count - 1] == cg) roots.RemoveAt(roots.Count - 1); else roots.Remove(cg); }
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();

        // Unity's serialization rule: public or [SerializeField] fields of serializable types (all such fields of the stand-ins' own types).
        static FieldInfo[] Serialized(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.DeclaringType.Assembly == stubs)
                        && SerializableType(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            // An element type is tested by these same rules, so arrays of arrays and lists of
            // lists pass, and a field such as int[][] or List<List<int>> is copied by Instantiate
            // here; Unity's serializer does not serialize such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly) return false;
            if (t.IsValueType && t.Assembly == stubs) return true;
            return !t.IsAbstract && !t.ContainsGenericParameters && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return true;
            if (!t.IsValueType) return false;
            if (plainCache.TryGetValue(t, out var p)) return p;
            plainCache[t] = true;
            return plainCache[t] = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).All(f => Plain(f.FieldType));
        }

        static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Serialized(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
        }

        // As Unity's serializer does, a null string, array, list or [Serializable] class comes out empty.
        static object Copy(object v, Type ft, Dictionary<object, object> map, int depth)
        {
            if (v == null)
            {
                if (ft == typeof(string)) return "";
                if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
                if (typeof(Object).IsAssignableFrom(ft) || depth > 7) return null;
                return ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) || !ft.IsAbstract ? New(ft) : null;
            }
            if (v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (Plain(t)) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), t.GetElementType(), map, depth), i);
                return r;
            }
            if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in l) r.Add(Copy(e, t.GetGenericArguments()[0], map, depth));
                return r;
            }
            if (depth > 10) return null;
            // The copy is made as the value's own runtime type, so a derived object held in a
            // field declared as its [Serializable] base class keeps its type and extra fields.
            // Without [SerializeReference], Unity's serializer stores such a field as the declared
            // type, so its clone gets a base-class object.
            var n = t.IsValueType ? v : New(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        // ---- Destroy ----
        internal static void Destroy(Object o, bool now)
        {
            if (o == null) return;
            if (now) DestroyNow(o);
            else if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
        }

        static readonly HashSet<GameObject> dying = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject g)
            {
                if (!dying.Add(g)) return;
                var nodes = Subtree(g, false);
                foreach (var x in nodes) foreach (var mb in x.components.OfType<MonoBehaviour>().ToArray()) Disable(mb);
                foreach (var x in nodes) foreach (var mb in x.components.OfType<MonoBehaviour>().ToArray()) if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                dying.Remove(g);
                if (g.destroyed) return;
                var t = g.transform;
                if (t.parentT != null) t.parentT.children.Remove(t); else roots.Remove(g);
                foreach (var x in nodes) { x.destroyed = true; foreach (var c in x.components) c.destroyed = true; }
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb) { Disable(mb); if (mb.awoken) Call(mb, "OnDestroy"); }
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
            else o.destroyed = true;
        }

        // Everything goes, silently; registrations stay.
        internal static void Reset()
        {
            foreach (var g in all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            // Prefabs are assets: dropped from the cache (rebuilt on next use) but not destroyed, as code's statics may hold them.
            all.Clear(); roots.Clear(); prefabs.Clear(); coroutines.Clear(); invokes.Clear(); webOps.Clear(); nextFrame.Clear(); pendingDestroy.Clear();
            pendingScene = null; pendingSceneOp = null; activeScene = "";
            frameCount = 0; time = unscaledTime = fixedTime = 0;
            assetMode = deferring = 0;
        }
    }
}
