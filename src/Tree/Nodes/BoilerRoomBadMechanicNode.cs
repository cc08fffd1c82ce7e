/*
 * Adds no members; Instance finds or loads it under the name BoilerRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BoilerRoomBadMechanicNode : AbstractTreeNode<BoilerRoomBadMechanicNode> {}
}
