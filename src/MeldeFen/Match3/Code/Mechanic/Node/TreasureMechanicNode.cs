/*
 * Registers the cover and treasure arrays for pooling, covers with Preload 100; SmallIdol has no
 * PoolIt and is not registered.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class TreasureMechanicNode : MechanicNode<TreasureMechanicNode>
    {
        #region Pool

        [PoolIt( Preload = 100 )] public Transform[] Covers;
        [PoolIt] public Transform[] Treasures;

        public GameObject SmallIdol;
        #endregion
    }
}
