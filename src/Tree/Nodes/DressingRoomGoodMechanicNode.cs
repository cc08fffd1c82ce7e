/*
 * Adds no members; Instance finds or loads it under the name DressingRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class DressingRoomGoodMechanicNode : AbstractTreeNode<DressingRoomGoodMechanicNode> {}
}
