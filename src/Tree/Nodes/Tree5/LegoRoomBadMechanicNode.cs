/*
 * Adds no members; Instance finds or loads it under the name LegoRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class LegoRoomBadMechanicNode : AbstractTreeNode<LegoRoomBadMechanicNode> {}
}
