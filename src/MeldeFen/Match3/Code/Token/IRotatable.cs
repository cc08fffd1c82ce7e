/*
 * Anything that supports a parameterless Rotate call.
 */
namespace MeldeFen.Match3.Code.Token
{
    public interface IRotatable
    {
        void Rotate();
    }
}
