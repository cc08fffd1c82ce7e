/*
 * Adds no members; Instance finds or loads it under the name TheaterGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class TheaterGoodMechanicNode : AbstractTreeNode<TheaterGoodMechanicNode> {}
}
