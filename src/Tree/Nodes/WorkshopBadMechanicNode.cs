/*
 * Adds no members; Instance finds or loads it under the name WorkshopBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class WorkshopBadMechanicNode : AbstractTreeNode<WorkshopBadMechanicNode> {}
}
