/*
 * Adds no members; Instance finds or loads it under the name BankBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BankBadMechanicNode : AbstractTreeNode<BankBadMechanicNode> {}
}
