/*
 * Adds no members; Instance finds or loads it under the name CircusGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class CircusGoodMechanicNode : AbstractTreeNode<CircusGoodMechanicNode> {}
}
