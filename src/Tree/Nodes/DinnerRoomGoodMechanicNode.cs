/*
 * Adds no members; Instance finds or loads it under the name DinnerRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class DinnerRoomGoodMechanicNode : AbstractTreeNode<DinnerRoomGoodMechanicNode> {}
}
