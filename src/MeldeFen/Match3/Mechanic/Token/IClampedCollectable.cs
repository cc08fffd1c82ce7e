/*
 * Returns a collectable's clamp range as an int array.
 */
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Mechanic.Token
{
    public interface IClampedCollectable
    {
        int[] GetClampRange();
    }
}
