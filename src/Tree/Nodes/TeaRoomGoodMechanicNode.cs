/*
 * Adds no members; Instance finds or loads it under the name TeaRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class TeaRoomGoodMechanicNode : AbstractTreeNode<TeaRoomGoodMechanicNode> {}
}
