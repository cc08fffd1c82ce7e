/*
 * Adds no members; Instance finds or loads it under the name TheaterBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class TheaterBadMechanicNode : AbstractTreeNode<TheaterBadMechanicNode> {}
}
