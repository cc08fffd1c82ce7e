/*
 * Adds no members; Instance finds or loads it under the name KitchenGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class KitchenGoodMechanicNode : AbstractTreeNode<KitchenGoodMechanicNode> {}
}
