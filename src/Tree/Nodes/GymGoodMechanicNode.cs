/*
 * Adds no members; Instance finds or loads it under the name GymGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class GymGoodMechanicNode : AbstractTreeNode<GymGoodMechanicNode> {}
}
