/*
 * Adds no members; Instance finds or loads it under the name GuestRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class GuestRoomBadMechanicNode : AbstractTreeNode<GuestRoomBadMechanicNode> {}
}
