/*
 * Exposes an IMap3D over rectangular grid points from Gamelogic.Grids.
 */
using Gamelogic.Grids;
using UnityEngine;

namespace _3000Packman
{
    public interface IHasRectMap
    {
        IMap3D<RectPoint> Map { get; }
    }
}
