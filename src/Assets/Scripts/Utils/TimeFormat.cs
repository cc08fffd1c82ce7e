namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Countdown text for timers.
    /// </summary>
    public static class TimeFormat
    {
        /// <summary>
        /// "M:SS" under an hour, "H:MM:SS" from an hour on (hours are not folded into days). A
        /// negative time shows as "0:00".
        /// </summary>
        public static string Format(int seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            int hours = seconds / 3600;
            int minutes = seconds / 60 % 60;
            int secs = seconds % 60;
            return hours > 0
                ? string.Format("{0}:{1:00}:{2:00}", hours, minutes, secs)
                : string.Format("{0}:{1:00}", minutes, secs);
        }
    }
}
