/*
 * Holder component that names the token from ButterflyMechanicNode as its collectable mechanic.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.Collectable
{
    public class BallonsCollectable : MonoBehaviour, IColleclableHolder
    {
        public ICollectableMechanic Collectable => ButterflyMechanicNode.Instance.Token;
    }
}
