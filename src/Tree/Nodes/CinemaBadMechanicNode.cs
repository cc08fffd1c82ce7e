/*
 * Adds no members; Instance finds or loads it under the name CinemaBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class CinemaBadMechanicNode : AbstractTreeNode<CinemaBadMechanicNode> {}
}
