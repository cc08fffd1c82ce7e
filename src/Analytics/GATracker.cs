using UnityEngine;

namespace Analytics
{
    /// <summary>
    /// The game's Google Analytics tracker: one GoogleAnalyticsV4 on a lasting object, made on
    /// first use.
    /// </summary>
    public class GATracker : MonoBehaviour
    {
        private static GATracker _instance;

        public GoogleAnalyticsV4 GA;

        public static GATracker Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("GATracker");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<GATracker>();
                    _instance.GA = go.AddComponent<GoogleAnalyticsV4>();
                }
                return _instance;
            }
        }

        public void LogEvent(string category, string action, string label, long value = 0)
        {
            GA.LogEvent(category, action, label, value);
        }

        /// <summary>
        /// Logged as not fatal.
        /// </summary>
        public void LogException(string description)
        {
            GA.LogException(description, false);
        }

        public void LogScreen(string screenName)
        {
            GA.LogScreen(screenName);
        }

        /// <summary>
        /// Ends the session of the tracker, if one was made.
        /// </summary>
        public static void StopSession()
        {
            if (_instance != null)
            {
                _instance.GA.StopSession();
            }
        }
    }
}
