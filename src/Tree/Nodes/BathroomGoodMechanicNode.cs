/*
 * Adds no members; Instance finds or loads it under the name BathroomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class BathroomGoodMechanicNode : AbstractTreeNode<BathroomGoodMechanicNode> {}
}
