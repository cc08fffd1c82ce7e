/*
 * Adds no members; Instance finds or loads it under the name ITRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ITRoomGoodMechanicNode : AbstractTreeNode<ITRoomGoodMechanicNode> {}
}
