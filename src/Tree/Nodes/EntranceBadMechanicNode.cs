/*
 * Adds no members; Instance finds or loads it under the name EntranceBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class EntranceBadMechanicNode : AbstractTreeNode<EntranceBadMechanicNode> {}
}
