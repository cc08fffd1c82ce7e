using UnityEngine;

namespace Assets.Scripts.Input
{
    /// <summary>
    /// The lock over a part of a levels page; its button shows the part's price.
    /// </summary>
    public class LockController : MonoBehaviour
    {
        public tk2dTextMesh buttonText;
    }
}
