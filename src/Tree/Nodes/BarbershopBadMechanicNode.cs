/*
 * Adds no members; Instance finds or loads it under the name BarbershopBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BarbershopBadMechanicNode : AbstractTreeNode<BarbershopBadMechanicNode> {}
}
