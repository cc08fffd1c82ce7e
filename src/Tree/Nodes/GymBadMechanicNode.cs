/*
 * Adds no members; Instance finds or loads it under the name GymBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class GymBadMechanicNode : AbstractTreeNode<GymBadMechanicNode> {}
}
