/*
 * Adds no members; Instance finds or loads it under the name BankGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BankGoodMechanicNode : AbstractTreeNode<BankGoodMechanicNode> {}
}
