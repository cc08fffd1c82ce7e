/*
 * Adds no members; Instance finds or loads it under the name LegoRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class LegoRoomGoodMechanicNode : AbstractTreeNode<LegoRoomGoodMechanicNode> {}
}
