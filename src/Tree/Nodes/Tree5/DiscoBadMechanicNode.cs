/*
 * Adds no members; Instance finds or loads it under the name DiscoBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class DiscoBadMechanicNode : AbstractTreeNode<DiscoBadMechanicNode> {}
}
