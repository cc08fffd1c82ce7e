/*
 * Adds no members; Instance finds or loads it under the name AttickGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class AttickGoodMechanicNode : AbstractTreeNode<AttickGoodMechanicNode> {}
}
