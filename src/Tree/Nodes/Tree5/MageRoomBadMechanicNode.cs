/*
 * Adds no members; Instance finds or loads it under the name MageRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class MageRoomBadMechanicNode : AbstractTreeNode<MageRoomBadMechanicNode> {}
}
