/*
 * Adds no members; Instance finds or loads it under the name BasementGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BasementGoodMechanicNode : AbstractTreeNode<BasementGoodMechanicNode> {}
}
