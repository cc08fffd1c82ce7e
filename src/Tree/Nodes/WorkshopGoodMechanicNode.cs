/*
 * Adds no members; Instance finds or loads it under the name WorkshopGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class WorkshopGoodMechanicNode : AbstractTreeNode<WorkshopGoodMechanicNode> {}
}
