/*
 * Adds no members; Instance finds or loads it under the name BakeryGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BakeryGoodMechanicNode : AbstractTreeNode<BakeryGoodMechanicNode> {}
}
