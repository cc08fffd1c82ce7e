/*
 * Adds no members; Instance finds or loads it under the name TVRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class TVRoomGoodMechanicNode : AbstractTreeNode<TVRoomGoodMechanicNode> {}
}
