/*
 * Adds no members; Instance finds or loads it under the name FarmGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class FarmGoodMechanicNode : AbstractTreeNode<FarmGoodMechanicNode> {}
}
