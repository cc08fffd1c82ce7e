/*
 * Adds no members; Instance finds or loads it under the name CandyRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class CandyRoomGoodMechanicNode : AbstractTreeNode<CandyRoomGoodMechanicNode> {}
}
