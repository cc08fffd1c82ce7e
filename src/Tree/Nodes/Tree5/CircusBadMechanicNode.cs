/*
 * Adds no members; Instance finds or loads it under the name CircusBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class CircusBadMechanicNode : AbstractTreeNode<CircusBadMechanicNode> {}
}
