/*
 * Adds no members; Instance finds or loads it under the name ObservatoryBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ObservatoryBadMechanicNode : AbstractTreeNode<ObservatoryBadMechanicNode> {}
}
