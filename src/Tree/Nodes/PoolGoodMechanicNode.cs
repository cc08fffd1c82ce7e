/*
 * Adds no members; Instance finds or loads it under the name PoolGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class PoolGoodMechanicNode : AbstractTreeNode<PoolGoodMechanicNode> {}
}
