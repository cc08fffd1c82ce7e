/*
 * Adds no members; Instance finds or loads it under the name LaundryGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class LaundryGoodMechanicNode : AbstractTreeNode<LaundryGoodMechanicNode> {}
}
