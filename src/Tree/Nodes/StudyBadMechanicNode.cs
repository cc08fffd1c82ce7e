/*
 * Adds no members; Instance finds or loads it under the name StudyBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class StudyBadMechanicNode : AbstractTreeNode<StudyBadMechanicNode> {}
}
