/*
 * Adds no members; Instance finds or loads it under the name TVRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class TVRoomBadMechanicNode : AbstractTreeNode<TVRoomBadMechanicNode> {}
}
