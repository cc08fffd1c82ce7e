namespace Assets.SimpleAndroidNotifications
{
    /// <summary>
    /// Scheduling mode for alarms. Inexact is declared first, so it is the value 0 and the default.
    /// </summary>
    public enum NotificationExecuteMode
    {
        /// <summary>
        /// The alarm time might shift by several minutes but the power consumption will be much lower. This mode is recommended for simple notifications.
        /// </summary>
        Inexact,

        /// <summary>
        /// The alarm will be triggered at the exact, specified time. This mode won't work when idle mode is enabled and may drain the battery.
        /// </summary>
        Exact,

        /// <summary>
        /// The alarm has the same restrictions as in "exact" mode. The notification will be triggered at the exact time event when idle mode is enabled. Should be used with care, repeated alarms with "idle" allowance will drain the battery.
        /// </summary>
        ExactAndAllowWhileIdle,
    }

    /// <summary>
    /// Icon for a notification. The test notification in DevView uses Crown. If these are passed on
    /// by index, the order must match the icon set they map to.
    /// </summary>
    public enum NotificationIcon
    {
        Bell,
        Biohazard,
        Clock,
        Cloud,
        Coin,
        Crown,
        Diamond,
        Dollar,
        Event,
        Gear,
        Heart,
        Message,
        Power,
        Return,
        Save,
        Search,
        Skull,
        Star,
        Sync,
        Wrench
    }
}
