/*
 * Adds no members; Instance finds or loads it under the name ArmoryBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ArmoryBadMechanicNode : AbstractTreeNode<ArmoryBadMechanicNode> {}
}
