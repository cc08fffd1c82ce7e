/*
 * Adds no members; Instance finds or loads it under the name ObservatoryGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ObservatoryGoodMechanicNode : AbstractTreeNode<ObservatoryGoodMechanicNode> {}
}
