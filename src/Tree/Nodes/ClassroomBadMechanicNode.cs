/*
 * Adds no members; Instance finds or loads it under the name ClassroomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ClassroomBadMechanicNode : AbstractTreeNode<ClassroomBadMechanicNode> {}
}
