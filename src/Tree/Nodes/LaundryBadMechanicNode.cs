/*
 * Adds no members; Instance finds or loads it under the name LaundryBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class LaundryBadMechanicNode : AbstractTreeNode<LaundryBadMechanicNode> {}
}
