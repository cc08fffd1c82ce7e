/*
 * Adds no members; Instance finds or loads it under the name ChildrenGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ChildrenGoodMechanicNode : AbstractTreeNode<ChildrenGoodMechanicNode> {}
}
