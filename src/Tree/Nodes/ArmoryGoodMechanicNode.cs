/*
 * Adds no members; Instance finds or loads it under the name ArmoryGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ArmoryGoodMechanicNode : AbstractTreeNode<ArmoryGoodMechanicNode> {}
}
