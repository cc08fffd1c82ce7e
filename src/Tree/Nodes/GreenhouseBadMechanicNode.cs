/*
 * Adds no members; Instance finds or loads it under the name GreenhouseBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class GreenhouseBadMechanicNode : AbstractTreeNode<GreenhouseBadMechanicNode> {}
}
