/*
 * Adds no members; Instance finds or loads it under the name TeaRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class TeaRoomBadMechanicNode : AbstractTreeNode<TeaRoomBadMechanicNode> {}
}
