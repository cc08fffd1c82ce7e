// Stand-in for UnityEngine's AssetBundle, Hash128, Caching and UnityEngine.Networking's UnityWebRequest, served from local folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public partial struct Hash128 : IEquatable<Hash128>
    {
        ulong a, b;
        public static Hash128 Parse(string hashString)
        {
            var hex = new string((hashString ?? "").Where(Uri.IsHexDigit).Take(32).ToArray()).PadRight(32, '0');
            return new Hash128 { a = Convert.ToUInt64(hex.Substring(0, 16), 16), b = Convert.ToUInt64(hex.Substring(16), 16) };
        }
        internal bool isValid => a != 0 || b != 0;
        public override string ToString() => a.ToString("x16") + b.ToString("x16");
        public bool Equals(Hash128 o) => a == o.a && b == o.b;
        public override bool Equals(object o) => o is Hash128 h && Equals(h);
        public override int GetHashCode() => HashCode.Combine(a, b);
    }

    // A local cache folder under persistentDataPath: UnityCache/<bundle file name>/<hash>/__data.
    public static partial class Caching
    {
        internal static string Root => Path.Combine(Application.persistentDataPath, "UnityCache");
        internal static string BundleName(string url) =>
            Path.GetFileName(Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.AbsolutePath : url);
        internal static string PathFor(string url, Hash128 hash) => Path.Combine(Root, BundleName(url), hash.ToString(), "__data");
        public static bool IsVersionCached(string url, Hash128 hash) => hash.isValid && File.Exists(PathFor(url, hash));
        public static bool ClearCache()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            return true;
        }
    }

    // A bundle file is a zip archive. An entry loads by its path or file name (any extension, any case): as a TextAsset,
    // or as a GameObject, the prefab the host registered under "AssetBundles/<bundle file name>/<entry path without extension>".
    public partial class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        readonly List<Object> fromBundle = new List<Object>();

        internal static AssetBundle Open(string name, byte[] zip)
        {
            if (loaded.Any(x => x.name == name && !x.destroyed))
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { name = name };
            try
            {
                using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
                foreach (var e in archive.Entries.Where(e => e.Name.Length > 0))
                {
                    using var s = e.Open();
                    var ms = new MemoryStream();
                    s.CopyTo(ms);
                    bundle.entries[e.FullName] = ms.ToArray();
                }
            }
            catch (InvalidDataException) { Debug.LogError("Failed to decompress data for the AssetBundle '" + name + "'."); return null; }
            loaded.Add(bundle);
            return bundle;
        }

        string Entry(string n)
        {
            bool Same(string a) => string.Equals(a, n, StringComparison.OrdinalIgnoreCase);
            return entries.Keys.FirstOrDefault(Same) ?? entries.Keys.FirstOrDefault(k => Same(Path.ChangeExtension(k, null)) || Same(Path.GetFileNameWithoutExtension(k)));
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        internal Object LoadAsset(string name, Type type)
        {
            var key = destroyed ? null : Entry(name);
            if (key == null) return null;
            var prefab = Engine.Prefab("AssetBundles/" + this.name + "/" + Path.ChangeExtension(key, null));
            Object found = null;
            if (prefab != null && type.IsInstanceOfType(prefab)) found = prefab;
            else if (prefab != null && typeof(Component).IsAssignableFrom(type)) found = prefab.GetComponent(type);
            else if (type.IsAssignableFrom(typeof(TextAsset))) found = new TextAsset(Path.GetFileNameWithoutExtension(key), entries[key]);
            if (found != null) fromBundle.Add(found);
            return found;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            destroyed = true;
            loaded.Remove(this);
            if (!unloadAllLoadedObjects) return;
            foreach (var o in fromBundle)
            {
                foreach (var kv in Engine.prefabs.Where(kv => ReferenceEquals(kv.Value, o)).ToArray()) Engine.prefabs.Remove(kv.Key);
                Engine.DestroyNow(o);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public partial class DownloadHandler
    {
        internal byte[] bytes;
    }

    public partial class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal string bundleName;
        AssetBundle bundle;
        bool opened;
        public AssetBundle assetBundle
        {
            get
            {
                if (!opened && bytes != null) { opened = true; bundle = AssetBundle.Open(bundleName, bytes); }
                return bundle;
            }
        }
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal int frame;
        internal UnityWebRequest webRequest;
        internal void Run() { webRequest.Finish(); Complete(); }
    }

    // The URL's host and path name a file under Driver.WebRoot (a folder: its index.html); no such file is a network error,
    // as with no connection. A bundle of a valid hash comes from the cache when it is there and goes into it when downloaded.
    public partial class UnityWebRequest
    {
        bool forBundle;
        Hash128 hash;
        string url;
        public DownloadHandler downloadHandler { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }
        /// <summary>
        /// Progress reads 0 until the request has finished and 1 after it, and also 1 on a network
        /// error, with no value between; Unity reports fractional progress while the body
        /// downloads.
        /// </summary>
        public float downloadProgress => downloadedBytes > 0 || isNetworkError ? 1f : 0f;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri, downloadHandler = new DownloadHandler() };
        /// <summary>
        /// The crc argument is never read, so a bundle is accepted whatever its CRC; Unity checks a
        /// nonzero crc against the downloaded bundle and fails the request when they differ.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) =>
            new UnityWebRequest { url = uri, forBundle = true, hash = hash, downloadHandler = new DownloadHandlerAssetBundle { bundleName = Caching.BundleName(uri) } };

        /// <summary>
        /// Finish runs in the first Engine.Frame after the frame the request was sent in, after
        /// that frame's Update, and delivers the whole file at once however large it is; Unity's
        /// request lasts as long as the transfer does.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this, frame = Engine.frameCount };
            Engine.webOps.Add(op);
            return op;
        }

        internal void Finish()
        {
            byte[] data = null;
            var cached = forBundle && hash.isValid ? Caching.PathFor(url, hash) : null;
            if (cached != null && File.Exists(cached)) data = File.ReadAllBytes(cached);
            else if (Resolve(url) is string file)
            {
                data = File.ReadAllBytes(file);
                if (cached != null) { Directory.CreateDirectory(Path.GetDirectoryName(cached)); File.WriteAllBytes(cached, data); }
            }
            if (data == null) { isNetworkError = true; error = "Cannot connect to destination host"; return; }
            responseCode = 200;
            downloadedBytes = (ulong)data.Length;
            downloadHandler.bytes = data;
        }

        static string Resolve(string url)
        {
            if (Driver.WebRoot == null || !Uri.TryCreate(url, UriKind.Absolute, out var u) || string.IsNullOrEmpty(u.Host)) return null;
            var p = Path.Combine(Driver.WebRoot, u.Host, Uri.UnescapeDataString(u.AbsolutePath).TrimStart('/'));
            if (Directory.Exists(p)) p = Path.Combine(p, "index.html");
            return File.Exists(p) ? p : null;
        }
    }
}
