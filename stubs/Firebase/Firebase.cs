// Stand-in for Firebase (Firebase, Firebase.RemoteConfig, Firebase.Analytics): dependencies are available,
// remote config answers the defaults it was given (no server to fetch from), analytics events are recorded
// in FirebaseAnalytics.LoggedEvents. Tasks are already complete and their ContinueWith runs at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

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

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            Defaults.Clear();
            foreach (var kv in defaults) Defaults[kv.Key] = kv.Value;
        }

        public static DoneTask FetchAsync() => new DoneTask();
        public static DoneTask FetchAsync(TimeSpan cacheExpiration) => new DoneTask();

        // Nothing was ever fetched, so there is nothing to activate.
        public static bool ActivateFetched() => false;

        public static ConfigValue GetValue(string key) => new ConfigValue(Defaults.TryGetValue(key, out var v) ? v : null);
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
