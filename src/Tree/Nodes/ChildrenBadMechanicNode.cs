/*
 * Adds no members; Instance finds or loads it under the name ChildrenBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ChildrenBadMechanicNode : AbstractTreeNode<ChildrenBadMechanicNode> {}
}
