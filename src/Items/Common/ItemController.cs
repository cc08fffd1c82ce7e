using UnityEngine;

namespace Items.Common {
    /// <summary>
    /// One entry of an ItemsController list; subclasses fill it in their own Init.
    /// </summary>
    public class ItemController : MonoBehaviour {
    }
}
