/*
 * Adds no members; Instance finds or loads it under the name MarineRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class MarineRoomBadMechanicNode : AbstractTreeNode<MarineRoomBadMechanicNode> {}
}
