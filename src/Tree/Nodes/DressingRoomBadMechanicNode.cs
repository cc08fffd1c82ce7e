/*
 * Adds no members; Instance finds or loads it under the name DressingRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class DressingRoomBadMechanicNode : AbstractTreeNode<DressingRoomBadMechanicNode> {}
}
