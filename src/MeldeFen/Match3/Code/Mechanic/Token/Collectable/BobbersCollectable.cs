/*
 * Holder component that names the glass block token from WaterMechanicNode as its collectable
 * mechanic.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.Collectable
{
    public class BobbersCollectable : MonoBehaviour, IColleclableHolder
    {
        public ICollectableMechanic Collectable => WaterMechanicNode.Instance.GlassBlockToken;
    }
}
