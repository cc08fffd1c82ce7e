/*
 * Adds no members; Instance finds or loads it under the name GuestRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class GuestRoomGoodMechanicNode : AbstractTreeNode<GuestRoomGoodMechanicNode> {}
}
