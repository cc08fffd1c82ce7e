namespace MeldeFen.TK2DEasyBinding.MonoView
{
    /// <summary>
    /// A singleton kept as a Resources prefab named like its class (e.g. "CrownChallenge"): the
    /// scene's instance, else the prefab instantiated as "[Name]*mono" on first access.
    /// </summary>
    public abstract class AbstractResourceSingleton<T> : AbstractMonoView<T> where T : UnityEngine.MonoBehaviour
    {
    }
}
