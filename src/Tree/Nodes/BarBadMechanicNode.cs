/*
 * Adds no members; Instance finds or loads it under the name BarBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BarBadMechanicNode : AbstractTreeNode<BarBadMechanicNode> {}
}
