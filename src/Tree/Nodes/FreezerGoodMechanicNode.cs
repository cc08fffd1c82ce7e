/*
 * Adds no members; Instance finds or loads it under the name FreezerGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class FreezerGoodMechanicNode : AbstractTreeNode<FreezerGoodMechanicNode> {}
}
