/*
 * Adds no members; Instance finds or loads it under the name BackKitchenBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class BackKitchenBadMechanicNode : AbstractTreeNode<BackKitchenBadMechanicNode> {}
}
