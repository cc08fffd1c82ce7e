/*
 * Adds no members; Instance finds or loads it under the name KitchenBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class KitchenBadMechanicNode : AbstractTreeNode<KitchenBadMechanicNode> {}
}
