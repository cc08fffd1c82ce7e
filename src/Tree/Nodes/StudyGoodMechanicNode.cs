/*
 * Adds no members; Instance finds or loads it under the name StudyGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class StudyGoodMechanicNode : AbstractTreeNode<StudyGoodMechanicNode> {}
}
