/*
 * Adds no members; Instance finds or loads it under the name FreezerBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class FreezerBadMechanicNode : AbstractTreeNode<FreezerBadMechanicNode> {}
}
