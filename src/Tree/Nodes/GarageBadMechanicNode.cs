/*
 * Adds no members; Instance finds or loads it under the name GarageBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class GarageBadMechanicNode : AbstractTreeNode<GarageBadMechanicNode> {}
}
