/*
 * Registers the teleport exit and entry mark prefabs for pooling through the inherited scan.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class TeleportMechanicNode : MechanicNode<TeleportMechanicNode>
    {
        #region Pool

        [PoolIt] public Transform ExitMark;
        [PoolIt] public Transform EntryMark;
        #endregion
    }
}
