/*
 * Adds no members; Instance finds or loads it under the name FarmBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class FarmBadMechanicNode : AbstractTreeNode<FarmBadMechanicNode> {}
}
