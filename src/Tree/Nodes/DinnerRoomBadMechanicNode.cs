/*
 * Adds no members; Instance finds or loads it under the name DinnerRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class DinnerRoomBadMechanicNode : AbstractTreeNode<DinnerRoomBadMechanicNode> {}
}
