/*
 * Adds no members; Instance finds or loads it under the name GreenhouseGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class GreenhouseGoodMechanicNode : AbstractTreeNode<GreenhouseGoodMechanicNode> {}
}
