/*
 * Adds no members; Instance finds or loads it under the name SaunaBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class SaunaBadMechanicNode : AbstractTreeNode<SaunaBadMechanicNode> {}
}
