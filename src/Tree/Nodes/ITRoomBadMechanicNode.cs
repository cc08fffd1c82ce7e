/*
 * Adds no members; Instance finds or loads it under the name ITRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ITRoomBadMechanicNode : AbstractTreeNode<ITRoomBadMechanicNode> {}
}
