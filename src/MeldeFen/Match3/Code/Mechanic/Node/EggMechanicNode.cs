/*
 * Holds the pooled egg token and egg exit prefabs for this mechanic; no logic.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class EggMechanicNode : MechanicNode<EggMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;

        [PoolIt]
        public Transform EggExit;
    }
}
