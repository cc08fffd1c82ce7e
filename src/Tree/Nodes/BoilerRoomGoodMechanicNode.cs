/*
 * Adds no members; Instance finds or loads it under the name BoilerRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BoilerRoomGoodMechanicNode : AbstractTreeNode<BoilerRoomGoodMechanicNode> {}
}
