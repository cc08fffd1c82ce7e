/*
 * Adds no members; Instance finds or loads it under the name PoolBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class PoolBadMechanicNode : AbstractTreeNode<PoolBadMechanicNode> {}
}
