/*
 * Adds no members; Instance finds or loads it under the name BedroomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BedroomGoodMechanicNode : AbstractTreeNode<BedroomGoodMechanicNode> {}
}
