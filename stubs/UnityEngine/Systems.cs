// Stand-in for UnityEngine's Time, Screen, Camera, Application, Debug, PlayerPrefs, Resources, TextAsset and Input, run by the Driver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float deltaTime => Engine.inFixed ? fixedDeltaTime : Engine.FrameDt * timeScale;
        public static float realtimeSinceStartup => (float)Engine.unscaledTime;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Both fixedDeltaTime and maximumDeltaTime are read-only constants here, where Unity lets
        /// a script set them.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float maximumDeltaTime { get; } = 1f / 3f;
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static partial class Screen
    {
        internal static int w = 1080, h = 1920;
        static ScreenOrientation orient = ScreenOrientation.Portrait;
        public static int width => w;
        public static int height => h;
        // Turning between portrait and landscape swaps the sides, as the device does.
        public static ScreenOrientation orientation
        {
            get => orient;
            set
            {
                bool land = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                if (value != ScreenOrientation.AutoRotation && land != (w > h)) (w, h) = (h, w);
                orient = value;
            }
        }
        internal static void Reset() { w = 1080; h = 1920; orient = ScreenOrientation.Portrait; }
    }

    // Orthographic, one world unit a pixel, centred on the camera's position.
    public partial class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                var cams = Engine.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToList();
                // With no enabled camera tagged MainCamera this falls back to the first enabled
                // camera, unlike Unity, where Camera.main is then null.
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + p.x - Screen.width / 2f, c.y + p.y - Screen.height / 2f, c.z + p.z);
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage { English = 10 }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static bool isEditor => Driver.IsEditor;
        /// <summary>
        /// Outside the editor this always reports Android, whatever machine runs it.
        /// </summary>
        public static RuntimePlatform platform => Driver.IsEditor ? RuntimePlatform.WindowsEditor : RuntimePlatform.Android;
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string dataPath => Path.GetDirectoryName(Driver.ResourcesRoot.TrimEnd('/', '\\'));
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// The URL is only recorded in Driver.OpenedUrls; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Driver.OpenedUrls.Add(url);
        // As on a device quitting flushes PlayerPrefs; the driver sees the request.
        public static void Quit() { PlayerPrefs.Save(); Driver.QuitRequested = true; }

        internal static void ClearHandlers() => logMessageReceived = null;
        static bool logging;
        internal static void Raise(string condition, string stack, LogType type)
        {
            if (logging) return;
            logging = true;
            try { logMessageReceived?.Invoke(condition, stack, type); }
            catch (Exception ex) { Console.WriteLine("Exception in log handler: " + ex); }
            finally { logging = false; }
        }
    }

    public static partial class Debug
    {
        static void Write(string prefix, object message, LogType type)
        {
            var s = message?.ToString() ?? "Null";
            Console.WriteLine(prefix + s);
            // The stack trace passed to logMessageReceived is always empty here, where Unity
            // supplies the caller's trace.
            Application.Raise(s, "", type);
        }
        public static void Log(object message) => Write("", message, LogType.Log);
        public static void LogWarning(object message) => Write("Warning: ", message, LogType.Warning);
        public static void LogError(object message) => Write("Error: ", message, LogType.Error);
        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    // Kept in PlayerPrefs.json under Application.persistentDataPath.
    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> S => store ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
            : new Dictionary<string, string>();
        public static string GetString(string key) => S.TryGetValue(key, out var v) ? v : "";
        public static void SetString(string key, string value) => S[key] = value ?? "";
        // Unity writes them on quit; here Application.Quit and Driver.Reset do.
        internal static void Save()
        {
            if (store == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented));
        }
        internal static void Forget() => store = null;
    }

    public partial class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
        public string text
        {
            get
            {
                int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, bom, data.Length - bom);
            }
        }
        public override string ToString() => text;
    }

    // A prefab the host registered under the path, else a TextAsset from the file "path.*" (or exactly "path") under Driver.ResourcesRoot.
    public static partial class Resources
    {
        internal static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var prefab = Engine.Prefab(path);
            if (prefab != null)
            {
                if (systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
                if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
            }
            // Only prefabs and text assets are found here: a request for any other asset type,
            // such as Sprite or AudioClip, gives null, where Unity would load the asset.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            if (texts.TryGetValue(path, out var t) && !t.destroyed) return t;
            var file = FindFile(Driver.ResourcesRoot, path);
            if (file == null) return null;
            return texts[path] = new TextAsset(Path.GetFileNameWithoutExtension(path), File.ReadAllBytes(file));
        }

        // Exact name first, then "name.*"; folders and names match case-insensitively when nothing matches exactly.
        internal static string FindFile(string root, string path)
        {
            if (root == null || string.IsNullOrEmpty(path) || !Directory.Exists(root)) return null;
            var segs = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (segs.Length == 0) return null;
            var dir = root;
            for (int i = 0; i < segs.Length - 1; i++)
            {
                var d = Path.Combine(dir, segs[i]);
                if (!Directory.Exists(d)) d = Directory.GetDirectories(dir).FirstOrDefault(x => Same(Path.GetFileName(x), segs[i]));
                if (d == null) return null;
                dir = d;
            }
            var n = segs[segs.Length - 1];
            var files = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            return files.FirstOrDefault(f => Path.GetFileName(f) == n) ?? files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == n)
                ?? files.FirstOrDefault(f => Same(Path.GetFileName(f), n) || Same(Path.GetFileNameWithoutExtension(f), n));
        }
        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// TouchPhase has no named values in this stub, so a Touch's phase is only the default 0; Unity
    /// defines Began, Moved, Stationary, Ended and Canceled.
    /// </summary>
    public enum TouchPhase { }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    // What the driver set for the frame; edges (down/up) last one frame.
    public static partial class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), releaseKeys = new HashSet<KeyCode>();
        internal static readonly bool[] mHeld = new bool[3], mDown = new bool[3], mUp = new bool[3];
        internal static bool releaseMouse;
        internal static Vector3 mouse;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && mHeld[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && mDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && mUp[button];
        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Always zero here; Unity reports the wheel's movement this frame.
        /// </summary>
        public static Vector2 mouseScrollDelta => Vector2.zero;

        internal static void EndFrame()
        {
            down.Clear();
            Array.Clear(mDown, 0, 3); Array.Clear(mUp, 0, 3);
            held.ExceptWith(releaseKeys);
            releaseKeys.Clear();
            if (releaseMouse) { mHeld[0] = false; mUp[0] = true; releaseMouse = false; }
        }

        internal static void Reset()
        {
            held.Clear(); releaseKeys.Clear(); releaseMouse = false; mouse = Vector3.zero;
            Array.Clear(mHeld, 0, 3);
            EndFrame();
            Array.Clear(mUp, 0, 3);
        }
    }
}
