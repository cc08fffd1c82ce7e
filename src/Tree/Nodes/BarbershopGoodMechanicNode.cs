/*
 * Adds no members; Instance finds or loads it under the name BarbershopGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BarbershopGoodMechanicNode : AbstractTreeNode<BarbershopGoodMechanicNode> {}
}
