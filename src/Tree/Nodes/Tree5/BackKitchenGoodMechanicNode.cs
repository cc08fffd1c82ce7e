/*
 * Adds no members; Instance finds or loads it under the name BackKitchenGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class BackKitchenGoodMechanicNode : AbstractTreeNode<BackKitchenGoodMechanicNode> {}
}
