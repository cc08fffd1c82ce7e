/*
 * Adds no members; Instance finds or loads it under the name CandyRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class CandyRoomBadMechanicNode : AbstractTreeNode<CandyRoomBadMechanicNode> {}
}
