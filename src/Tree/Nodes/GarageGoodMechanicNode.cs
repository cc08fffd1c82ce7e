/*
 * Adds no members; Instance finds or loads it under the name GarageGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class GarageGoodMechanicNode : AbstractTreeNode<GarageGoodMechanicNode> {}
}
