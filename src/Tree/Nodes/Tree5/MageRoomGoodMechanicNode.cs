/*
 * Adds no members; Instance finds or loads it under the name MageRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class MageRoomGoodMechanicNode : AbstractTreeNode<MageRoomGoodMechanicNode> {}
}
