using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;

namespace Assets.Scripts.View.Attribute
{
    /// <summary>
    /// Reaches the view handlers (and other single behaviours) by type.
    /// </summary>
    public static class Views
    {
        public static T Get<T>() where T : MonoBehaviour
        {
            return AbstractMonoView<T>.Instance;
        }
    }
}
