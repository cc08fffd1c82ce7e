/*
 * Adds no members; Instance finds or loads it under the name DiscoGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class DiscoGoodMechanicNode : AbstractTreeNode<DiscoGoodMechanicNode> {}
}
