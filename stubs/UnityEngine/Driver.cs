// Not Unity API: the driver the host and the tests use to do Unity's part (register scenes and prefabs, run frames, feed input).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Driver
    {
        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string WebRoot { get; set; }
        public static bool IsEditor { get; set; }
        public static List<string> OpenedUrls { get; } = new List<string>();   // Application.OpenURL calls
        public static bool QuitRequested { get; set; }                          // Application.Quit was called

        // Destroys every object (scene, DontDestroyOnLoad, built prefabs) without messages and clears the clock, input,
        // coroutines, invokes, caches and log subscribers. PlayerPrefs are first written out, as quitting the app does.
        public static void Reset(string persistentDataPath)
        {
            PlayerPrefs.Save();
            PlayerPrefs.Forget();
            Engine.Reset();
            Physics2D.Reset();
            Input.Reset();
            Resources.texts.Clear();
            AssetBundle.loaded.Clear();
            Application.ClearHandlers();
            Time.timeScale = 1f;
            Screen.Reset();
            AudioListener.volume = 1f;
            Random.InitState(0);
            Application.persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            IsEditor = false;
            OpenedUrls.Clear();
            QuitRequested = false;
        }

        // build makes the scene's objects; their Awake/OnEnable run after it returns, in creation order.
        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;

        // build fills the prefab's root (named after the path's last part) lazily, in asset mode: no messages, not in any scene.
        public static void RegisterPrefab(string resourcePath, Action<GameObject> build)
        {
            Engine.prefabBuilders[resourcePath] = build;
            Engine.prefabs.Remove(resourcePath);
        }

        public static GameObject Prefab(string resourcePath) => Engine.Prefab(resourcePath);

        // At once from outside a frame; from inside one, at its end.
        public static void LoadScene(string name)
        {
            if (Engine.inFrame) SceneManagement.SceneManager.LoadScene(name);
            else Engine.LoadNow(name, null);
        }

        public static void RunFrames(int n = 1) { for (int i = 0; i < n; i++) Engine.Frame(); }
        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds * 60f - 1e-3f));

        public static void SetMousePosition(Vector2 screen) => Input.mouse = screen;
        public static void MouseDown() { Input.mHeld[0] = true; Input.mDown[0] = true; }
        public static void MouseUp() { Input.mHeld[0] = false; Input.mUp[0] = true; }
        public static void Tap(Vector2 screen) { SetMousePosition(screen); MouseDown(); Input.releaseMouse = true; }
        public static void PressKey(KeyCode k) { Input.held.Add(k); Input.down.Add(k); Input.releaseKeys.Add(k); }

        public static IEnumerable<GameObject> ActiveObjects() => Engine.HierarchyOrder().Where(g => g.activeInHierarchy).ToList();

        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) parts.Insert(0, t.gameObject.name);
            return string.Join("/", parts);
        }
    }
}
