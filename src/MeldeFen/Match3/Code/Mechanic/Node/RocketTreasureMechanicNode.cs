/*
 * Holds treasure transforms that are not pooled, because the field has no PoolIt.
 */
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class RocketTreasureMechanicNode : MechanicNode<RocketTreasureMechanicNode>
    {
        public Transform[] Treasures;
    }
}
