/*
 * Adds no members; Instance finds or loads it under the name SaunaGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class SaunaGoodMechanicNode : AbstractTreeNode<SaunaGoodMechanicNode> {}
}
