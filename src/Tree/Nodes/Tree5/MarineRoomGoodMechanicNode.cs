/*
 * Adds no members; Instance finds or loads it under the name MarineRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class MarineRoomGoodMechanicNode : AbstractTreeNode<MarineRoomGoodMechanicNode> {}
}
