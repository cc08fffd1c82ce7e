namespace MeldeFen.TK2DEasyBinding.MonoView
{
    /// <summary>
    /// Reaches the same instance as AbstractMonoView&lt;T&gt;.Instance.
    /// </summary>
    public class MonoView<T> : AbstractMonoView<T> where T : UnityEngine.MonoBehaviour
    {
    }
}
