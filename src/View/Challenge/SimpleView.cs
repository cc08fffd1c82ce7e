using UnityEngine;

namespace View.Challenge
{
    /// <summary>
    /// A popup shown and hidden by activating its own object.
    /// </summary>
    public class SimpleView : MonoBehaviour
    {
        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
