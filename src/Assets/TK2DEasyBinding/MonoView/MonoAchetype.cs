using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.MonoView
{
    /// <summary>
    /// Common base of the framework's behaviours: views, view handlers and singletons.
    /// </summary>
    public class MonoAchetype : MonoBehaviour
    {
    }
}
