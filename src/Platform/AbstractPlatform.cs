/*
 * Base class for per-platform services. Every member either does nothing or returns a fixed
 * default, so a subclass overrides only what its platform supports.
 */
using Assets.SimpleAndroidNotifications;
using UnityEngine;

namespace Platform
{
    public abstract class AbstractPlatform
    {
        public virtual void Init() { }
        public virtual void InitGameServicesAsk(bool skipLoading = false) { }
        public virtual void SaveGameInCloud() { }

        public virtual void TrackGameEvent(string eventId, int value) { }

        /// <summary>
        /// Returns -1 here, meaning no notification was scheduled.
        /// </summary>
        public virtual int SendWithAppIcon(System.TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            return -1;
        }

        public virtual void CancelAllNotifications() { }
        public virtual void UpdateShopView() { }
        public virtual long IsOpenByNotification() { return 0;}
        public virtual void ApplyDevSettings() { }
        public virtual void OnSettingsOpen_DEV() { }

        public virtual bool IsDev { get { return false; } }
        public virtual bool IsPlayGamesAuthenticated { get { return false; } }

        public virtual void InitGameServices(bool skipLoading) { }
    }
}
