using UnityEngine;

namespace View.Challenge
{
    /// <summary>
    /// A button that an event or mini-game puts in the title view's ChallengeButtons row.
    /// </summary>
    public class ChallengeButton : MonoBehaviour
    {
        public tk2dUIItem uiItem;
    }
}
