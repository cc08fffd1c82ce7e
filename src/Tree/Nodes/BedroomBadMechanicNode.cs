/*
 * Adds no members; Instance finds or loads it under the name BedroomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BedroomBadMechanicNode : AbstractTreeNode<BedroomBadMechanicNode> {}
}
