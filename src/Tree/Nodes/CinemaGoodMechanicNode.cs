/*
 * Adds no members; Instance finds or loads it under the name CinemaGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class CinemaGoodMechanicNode : AbstractTreeNode<CinemaGoodMechanicNode> {}
}
