// Stand-in for Firebase (Firebase, Firebase.RemoteConfig, Firebase.Analytics): dependencies are available,
// remote config fetches the values the file remote_config.json under Driver.WebRoot holds (the server), if any, and
// answers them once activated, else the defaults it was given; analytics events are recorded
// in FirebaseAnalytics.LoggedEvents. Tasks are already complete and their ContinueWith runs at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Firebase
{
    public enum DependencyStatus { Available }
    public enum LogLevel { Warning }

    public static class FirebaseApp
    {
        public static LogLevel LogLevel { get; set; }
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;
        public static DoneTask FixDependenciesAsync() => new DoneTask();
    }

    /// <summary>A task that has already run; ContinueWith calls the continuation on the caller's thread.</summary>
    public class DoneTask : Task
    {
        internal DoneTask() : base(() => { }) { RunSynchronously(); }

        public new Task ContinueWith(Action<Task> continuation)
        {
            try { continuation(this); return CompletedTask; }
            catch (Exception e) { return FromException(e); }
        }
    }
}

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        readonly object _value;
        internal ConfigValue(object value) { _value = value; }
        public bool BooleanValue => _value != null && Convert.ToBoolean(_value, CultureInfo.InvariantCulture);
        public long LongValue => _value == null ? 0 : Convert.ToInt64(_value, CultureInfo.InvariantCulture);
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, object> Defaults = new Dictionary<string, object>();
        static readonly Dictionary<string, object> Active = new Dictionary<string, object>();
        static Dictionary<string, object> fetched;

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            Defaults.Clear();
            Active.Clear();
            foreach (var kv in defaults) Defaults[kv.Key] = kv.Value;
        }

        public static DoneTask FetchAsync()
        {
            var file = UnityEngine.Driver.WebRoot == null ? null : Path.Combine(UnityEngine.Driver.WebRoot, "remote_config.json");
            fetched = file != null && File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : null;
            return new DoneTask();
        }
        public static DoneTask FetchAsync(TimeSpan cacheExpiration) => FetchAsync();

        // True when fetched values were made the active ones.
        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            foreach (var kv in fetched) Active[kv.Key] = kv.Value;
            fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key) =>
            new ConfigValue(Active.TryGetValue(key, out var a) ? a : Defaults.TryGetValue(key, out var v) ? v : null);
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>Names of the events logged, in order.</summary>
        public static readonly List<string> LoggedEvents = new List<string>();
        public static void LogEvent(string name) => LoggedEvents.Add(name);
    }
}
