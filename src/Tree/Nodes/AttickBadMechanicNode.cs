/*
 * Adds no members; Instance finds or loads it under the name AttickBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class AttickBadMechanicNode : AbstractTreeNode<AttickBadMechanicNode> {}
}
