/*
 * Two axes, declared Y first, so Y has value zero.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    public enum Axis { Y, X }
}
