using UnityEngine;

namespace Fx
{
    /// <summary>
    /// Sounds played from code that has no view of its own.
    /// </summary>
    public class SharedSounds : AbstractHolder<SharedSounds>
    {
        /// <summary>
        /// Played when an action is refused for lack of coins or hints.
        /// </summary>
        public AudioClip StopAudioClip;
    }
}
