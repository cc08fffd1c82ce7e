/*
 * Adds no members; Instance finds or loads it under the name ClassroomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ClassroomGoodMechanicNode : AbstractTreeNode<ClassroomGoodMechanicNode> {}
}
