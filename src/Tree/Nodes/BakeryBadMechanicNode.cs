/*
 * Adds no members; Instance finds or loads it under the name BakeryBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BakeryBadMechanicNode : AbstractTreeNode<BakeryBadMechanicNode> {}
}
