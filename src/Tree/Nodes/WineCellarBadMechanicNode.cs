/*
 * Adds no members; Instance finds or loads it under the name WineCellarBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class WineCellarBadMechanicNode : AbstractTreeNode<WineCellarBadMechanicNode> {}
}
