/*
 * Adds no members; Instance finds or loads it under the name BathroomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BathroomBadMechanicNode : AbstractTreeNode<BathroomBadMechanicNode> {}
}
