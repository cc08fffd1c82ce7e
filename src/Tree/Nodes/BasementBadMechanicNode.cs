/*
 * Adds no members; Instance finds or loads it under the name BasementBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BasementBadMechanicNode : AbstractTreeNode<BasementBadMechanicNode> {}
}
