/*
 * Adds no members; Instance finds or loads it under the name BarGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BarGoodMechanicNode : AbstractTreeNode<BarGoodMechanicNode> {}
}
