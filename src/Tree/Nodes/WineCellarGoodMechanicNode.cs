/*
 * Adds no members; Instance finds or loads it under the name WineCellarGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class WineCellarGoodMechanicNode : AbstractTreeNode<WineCellarGoodMechanicNode> {}
}
